/*
 * Plays a boarding effect at a builder unit's position each time GameBuilderManager reports that
 * the unit has boarded, and returns such effects to the pool one at a time on request or all at
 * once.
 */
using UnityEngine;

using ClashOfClickers;
using ClashOfClickers.Managers;
using ClashOfClickers.Pooling;

using TaldeNor.DesignPatterns;

namespace ClashOfClickers.Managers
{
    public class FXBuilderSpawnManager : SpawnManager
    {

        public FXBuilderSpawnManager()
        {
        }

        public override void Init()
        {
        }

        public override void AddListeners()
        {
            // Removing first keeps a single subscription if AddListeners runs twice.
            GameBuilderManager.Instance.OnBoardBuilderAlly -= this.OnBoardBuilderAllyHandler;
            GameBuilderManager.Instance.OnBoardBuilderAlly += this.OnBoardBuilderAllyHandler;
        }

        public override void RemoveListeners()
        {
            GameBuilderManager.Instance.OnBoardBuilderAlly -= this.OnBoardBuilderAllyHandler;
        }

        public override void ReleaseAll()
        {
            // Walks backwards because Release removes the entry from _currentSpawns.
            for (int i = this._currentSpawns.Count - 1; i >= 0; i--)
            {
                // Every spawn here is a BuilderFXBoard, the only type this class creates, so one
                // pool type covers all of them.
                this.Release(PoolObjType.BuilderFXBoard, _currentSpawns[i]);
            }
        }

        public void ReleaseFX(PoolObjType type, Transform t)
        {
            this.Release(type, t);
        }

        #region EVENT HANDLERS

        private void OnBoardBuilderAllyHandler(BuilderUnits sender, System.EventArgs e)
        {
            PoolObj poolObj = this.Spawn(PoolObjType.BuilderFXBoard, sender.transform.position, Quaternion.identity);
            // BuilderFX receives this manager, which offers ReleaseFX for returning the effect to
            // its pool.
            poolObj.Obj.GetComponent<BuilderFX>().Init(this);
        }

        #endregion
    }
}
