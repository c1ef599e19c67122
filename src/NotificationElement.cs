/*
 * Animates one pooled on-screen notification: it rises, fades out and pops in from zero scale,
 * then hands itself back to the spawn manager. ConstructElementWithParameters reparents and resets
 * the element, fills the optional text, icon and rarity background, and starts three tweens that
 * each report to CheckTweens when done. The element returns to the pool once all three finish, or
 * earlier when the manager raises its release-all event. Releasing also restores the original
 * parent.
 */
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using ClashOfClickers.Pooling;
using UnityEngine;
using UnityEngine.UI;

//------------------------------------------------------------
//
// NotificationElement
// Componente base de cada notificacion, un elemento que aparece en pantalla y es movido, escaldado y su transparencia varia.
//
//------------------------------------------------------------
public class NotificationElement : MonoBehaviour
{
    #region Attributes
    [Header("Distancia recorrida por el elemento")]
    public float distance;
    
    [Header("Tiempo para movimiento")]
    public float standbyBeforeMovingTime;
    public float movingTime;
    
    [Header("Tiempo para transparencia")]
    public float standbyBeforeTransTime;
    public float transTime;
    
    [Header("Tiempo para escalado")]
    public float standbyBeforeScaleTime;
    public float scaleTime;
    
    [Header("Notificaciones simulataneas")]
    public int maxNumberOfConcurrentNotifications;
    
    [Header("Referencias de UI")]
    [SerializeField] private Graphic _graphicParent;
    [SerializeField] private CanvasGroup _canvasGroup; // En esta implementacion original se controlo con este parametro la transparencia de todos los elementos del prefab
    [SerializeField] private Text _notificationTextElement;
    [SerializeField] private Image _notificationIconImage;
    [SerializeField] private Image _backgroundImage;

    private NotificationSpawnManager _notificationSpawnManager;
    private PoolObj _poolSelfReference;
    private Transform _restoreParent;
    /// <summary>
    /// Count of tweens still running; the element is released when it falls back to zero.
    /// </summary>
    private int _remainActiveTweens;

    #endregion

    #region Methods

    public void ConstructElementWithParameters(NotificationSpawnManager notificationSpawnManager, PoolObj poolSelfReference, Transform UIParent, Vector3 iniPos, string notificationText = "", Sprite notificationImageSprite = null, int collRarity = -1)
    {
        _notificationSpawnManager = notificationSpawnManager;
        
        // Removing first keeps a single subscription to the release-all event when a pooled
        // element is constructed again.
        RemoveListeners();
        AddListeners();

        // Remembers the current parent so ReleaseNotification can move the element back under it.
        _restoreParent = transform.parent;
        _poolSelfReference = poolSelfReference;
        transform.SetParent(UIParent);
        transform.localPosition = iniPos;
        // Starts at zero scale and full opacity, which are the start values of the scale and alpha
        // tweens.
        transform.localScale = Vector3.zero;
        _canvasGroup.alpha = 1;
        // Reset before the three tweens below each add one, so the count is 3 while all of them
        // run.
        _remainActiveTweens = 0;

        if (_notificationTextElement != null)
        {
            _notificationTextElement.text = notificationText;
        }
        if (_notificationIconImage != null && notificationImageSprite != null)
        {
            _notificationIconImage.sprite = notificationImageSprite;
        }
        // A collRarity of -1 means no collectible, and the background keeps its color; otherwise
        // the rarity's background id picks the color.
        if (collRarity != -1 && _backgroundImage != null)
        {
            int bgId = Singleton<EconomyManager>.Instance.GetCollectibleRarity(collRarity).BackgroundId;
            _backgroundImage.color = Singleton<ItemsAssetsController>.Instance.GetCollectibleBackgroundColor((ItemsAssetsView.BackgroundColor)bgId);
        }

        _poolSelfReference.Obj.SetActive(true);

        TweenForPosition(iniPos);
        TweenForTransparency();
        TweenForScale();
    }

    private void TweenForPosition(Vector3 iniPos)
    {
        // Each tween adds one to the count before it starts and subtracts one through CheckTweens
        // when it finishes.
        _remainActiveTweens++;
        
        Singleton<TweenManager>.Instance.TryStopPositionCurve(_graphicParent);
        // Moves from iniPos to iniPos plus distance along up after waiting
        // standbyBeforeMovingTime; with distance 50 the element rises 50 units.
        Singleton<TweenManager>.Instance.NewPositionCurve(_graphicParent, iniPos, iniPos + Vector3.up * distance, movingTime, TweenManager.Easing.EaseOutCubic, standbyBeforeMovingTime, TweenManager.LoopMode.None, 0, false, false, CheckTweens);
    }

    private void TweenForTransparency()
    {
        _remainActiveTweens++;
        
        Singleton<TweenManager>.Instance.TryStopCanvasGroupAlphaCurve(_canvasGroup);
        // Fades the canvas group from 1 to 0, so every graphic under it fades together.
        Singleton<TweenManager>.Instance.NewCanvasGroupAlphaCurve(_canvasGroup, 1, 0, transTime, TweenManager.Easing.EaseOutQuad, standbyBeforeTransTime, TweenManager.LoopMode.None, 0, false, false, CheckTweens);
    }
    
    private void TweenForScale()
    {
        _remainActiveTweens++;
        
        Singleton<TweenManager>.Instance.TryStopScaleCurve(_graphicParent);
        Singleton<TweenManager>.Instance.NewScaleCurve(_graphicParent, Vector3.zero, Vector3.one, scaleTime, TweenManager.Easing.EaseOutElastic, standbyBeforeScaleTime, TweenManager.LoopMode.None, 0, false, false, CheckTweens);
    }

    private void CheckTweens()
    {
        _remainActiveTweens--;
        // Only the last tween to finish, taking the count from 1 to 0, releases the element.
        if (_remainActiveTweens == 0)
        {
            ReleaseNotification();
        }
    }

    private void ReleaseNotification()
    {
        RemoveListeners();
        // Stopping a tween runs its finish callback, CheckTweens; the count is cleared first so
        // those calls take it below zero and do not release this element a second time.
        _remainActiveTweens = 0;
        Singleton<TweenManager>.Instance.TryStopPositionCurve(_graphicParent);
        Singleton<TweenManager>.Instance.TryStopCanvasGroupAlphaCurve(_canvasGroup);
        Singleton<TweenManager>.Instance.TryStopScaleCurve(_graphicParent);
        transform.SetParent(_restoreParent);
        _notificationSpawnManager.ReleaseNotification(_poolSelfReference);
    }

    private void AddListeners()
    {
        _notificationSpawnManager.OnReleaseAllNotifications += ReleaseNotification;
    }

    private void RemoveListeners()
    {
        _notificationSpawnManager.OnReleaseAllNotifications -= ReleaseNotification;
    }
    #endregion
}
