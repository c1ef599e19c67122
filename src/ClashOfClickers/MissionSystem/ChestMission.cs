using System.Collections.Generic;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;

namespace ClashOfClickers.MissionSystem
{
    /// <summary>
    /// The chest that the claimed missions' points fill: once its points are reached it can be
    /// claimed, which opens it and moves on to the next chest of the data, in a loop.
    /// </summary>
    public class ChestMission
    {
        #region Subclasses

        /// <summary>
        /// What the save keeps: which chest of the data is current and its points.
        /// </summary>
        [System.Serializable]
        public class PersistenceData
        {
            public int ChestIndex;
            public int Progress;
        }

        #endregion

        #region Events

        public delegate void StateChangedEventHandler();

        /// <summary>
        /// Raised when the points change or the chest is claimed.
        /// </summary>
        public event StateChangedEventHandler OnStateChanged = delegate { };

        #endregion

        #region Private data

        private readonly List<DocMissionChest> _chests;
        private readonly PersistenceData _data;

        #endregion

        #region Properties

        public int ChestId
        {
            get { return CurrentChest.ChestId; }
        }

        public int MissionPointsRequired
        {
            get { return CurrentChest.MissionPointsRequired; }
        }

        public int Progress
        {
            get { return _data.Progress; }
        }

        public bool MissionComplete
        {
            get { return Progress >= MissionPointsRequired; }
        }

        public float NormalizedProgress
        {
            get { return Mathf.Clamp01((float)Progress / MissionPointsRequired); }
        }

        private DocMissionChest CurrentChest
        {
            get { return _chests[_data.ChestIndex % _chests.Count]; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Works on the saved data itself, so every change lands in the save.
        /// </summary>
        public ChestMission(List<DocMissionChest> chests, PersistenceData data)
        {
            _chests = chests;
            _data = data;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Adds a claimed mission's points; the chest holds no more than it requires.
        /// </summary>
        public void AddPoints(int points)
        {
            _data.Progress = Mathf.Min(_data.Progress + points, MissionPointsRequired);
            OnStateChanged();
        }

        /// <summary>
        /// Queues the chest as a pending reward, moves on to the next chest and opens the gacha
        /// screen, which hands the pending chest out.
        /// </summary>
        public void ClaimChest()
        {
            Singleton<UserManager>.Instance.PendingRewards.Add(ChestId);

            _data.ChestIndex = (_data.ChestIndex + 1) % _chests.Count;
            _data.Progress = 0;
            Singleton<UserManager>.Instance.SavePlayerData();
            OnStateChanged();

            CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<BuilderGachaScreenController>(new ScreenManager.ShowParameters((int)CocScreenManager.ScreenOrder.BUILDER_GACHA_MACHINE, 0f, 0f, true, ScreenManager.ShowMode.Push, 0f, null, null), delegate
            {
                CocScreenManager.Instance.GetScreen<BuilderGachaScreenController>().GivePendingGachas();
            });
        }

        #endregion
    }
}
