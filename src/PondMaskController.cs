using System.Collections;
using System.Collections.Generic;
using ClashOfClickers.Managers;
using ClashOfClickers.PowerUps;
using ClashOfClickers.Pooling;
using TaldeNor.DesignPatterns;
using UnityEngine;

/// <summary>
/// Runs one colour-cycling coroutine per pool type, reference-counted, and pushes each colour to
/// the shared mask material and to the registered hero callbacks.
/// </summary>
public class PondMaskController : Singleton<PondMaskController>
{
    // SpriteMaterials
    [SerializeField]
    private Material _warriorPondMask;

    private class CoroutineInfo
    {
        /// <summary>
        /// Counts active StartPondMask calls; the cycle only stops when this returns to zero.
        /// </summary>
        public int Counter;
        public Coroutine coroutine;
        public List<System.Action<Color>> heroSpriteControlCallbacks = new List<System.Action<Color>>();

        public CoroutineInfo(Coroutine coroutine)
        {
            this.coroutine = coroutine;
        }
    }

    private Dictionary<string, CoroutineInfo> _coroutineInfos = new Dictionary<string, CoroutineInfo>();

    public void Reset()
    {
        StopAllCoroutines();
        _coroutineInfos.Clear();
        _warriorPondMask.color = Color.white;
    }

    /// <summary>
    /// Empieza el coroutine para activar el cambio de colores si este no existe;
    /// en caso contrario, incrementa los contadores de coroutines de esa skill
    /// para que no se pare el cambio de color antes de tiempo
    /// </summary>
    /// <param name="poolObjType"></param>
    /// <param name="maskGlowColorData"></param>
    public void StartPondMask(string poolObjType, ClashOfClickers.Managers.BattleData.MaskGlowColor[] maskGlowColorData)
    {
        // A restart replaces the running cycle but keeps the counter and callbacks, so overlapping
        // ponds share one colour cycle.
        if (_coroutineInfos.ContainsKey(poolObjType))
        {
            if (_coroutineInfos[poolObjType].coroutine != null)
            {
                StopCoroutine(_coroutineInfos[poolObjType].coroutine);
            }
            _coroutineInfos[poolObjType].coroutine = StartCoroutine(ChangeColorAnimation(poolObjType, maskGlowColorData));
        }
        else
        {
            _coroutineInfos.Add(poolObjType, new CoroutineInfo(StartCoroutine(ChangeColorAnimation(poolObjType, maskGlowColorData))));
        }

        _coroutineInfos[poolObjType].Counter++;
    }

    /// <summary>
    /// Decrementa en 1 el contador de coroutines por skill de power up, y si llega a 0
    /// entonces termina el coroutine
    /// </summary>
    /// <param name="poolObjType"></param>
    public void StopPondMask(string poolObjType)
    {
        if (_coroutineInfos.ContainsKey(poolObjType))
        {
            _coroutineInfos[poolObjType].Counter--;
            // An entry made only by SetHeroSpriteControlCallback has a null coroutine and Counter
            // 0, and would go to -1 here.
            if (_coroutineInfos[poolObjType].Counter == 0)
            {
                StopCoroutine(_coroutineInfos[poolObjType].coroutine);
                _coroutineInfos[poolObjType].heroSpriteControlCallbacks.Clear();
                _coroutineInfos.Remove(poolObjType);
                // Una vez se para la corrutina, las texturas del deadSprite se ponen en blanco para
                // evitar que se tiñan de blanco permanentemente.
                _warriorPondMask.color = Color.white;
            }
        }
    }

    public bool IsMaskActive(string poolObjectType)
    {
        return _coroutineInfos.ContainsKey(poolObjectType);
    }

    public void SetHeroSpriteControlCallback(string poolObjType, System.Action<Color> callback)
    {
        if (!_coroutineInfos.ContainsKey(poolObjType))
        {
            // Callbacks may register before the mask starts; a placeholder entry keeps them until
            // StartPondMask adds the coroutine.
            _coroutineInfos.Add(poolObjType, new CoroutineInfo(null));
        }

        _coroutineInfos[poolObjType].heroSpriteControlCallbacks.Add(callback);
    }

    public void RemoveHeroSpriteControlCallback(string poolObjectType, System.Action<Color> callback)
    {
        // Throws if the key is missing, so callers first check IsMaskActive.
        _coroutineInfos[poolObjectType].heroSpriteControlCallbacks.Remove(callback);
    }

    /// <summary>
    /// Cambia el color de máscara de forma automática cada x tiempo
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator ChangeColorAnimation(string poolObjType, ClashOfClickers.Managers.BattleData.MaskGlowColor[] maskGlowColorData)
    {
        int index = 0;

        // The cycle also keeps going while paused, and ends once the battle leaves both of these
        // states.
        while (Singleton<GameBattleManager>.Instance.State == GameBattleManager.GameBattleState.Playing
        || Singleton<GameBattleManager>.Instance.State == GameBattleManager.GameBattleState.Paused)
        {
            // Each colour is shown after its own duration runs out; the index wraps around, and an
            // empty array would throw here.
            yield return new WaitForSeconds(maskGlowColorData[index].duration);

            SetNewColor(poolObjType, maskGlowColorData[index].color);

            index = (index + 1) % maskGlowColorData.Length;
        }
    }

    private void SetNewColor(string poolObjType, Color newColor)
    {
        _warriorPondMask.color = newColor;

        for (int i = 0; i < _coroutineInfos[poolObjType].heroSpriteControlCallbacks.Count; i++)
        {
            // Uses an index loop over the live list; a callback that changes this list while it is
            // being called could skip an entry.
            _coroutineInfos[poolObjType].heroSpriteControlCallbacks[i](newColor);
        }
    }
}
