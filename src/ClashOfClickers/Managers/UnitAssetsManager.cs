/*
 * Serves animator controllers for allied and enemy battle units from arrays assigned in the
 * inspector, through one shared Singleton instance.
 */
using TaldeNor.DesignPatterns;
using UnityEngine;

namespace ClashOfClickers.Managers
{
    public class UnitAssetsManager : Singleton<UnitAssetsManager>
    {
        [Header("Allies")]
        [SerializeField]
        private RuntimeAnimatorController[] _builderAnimatorControllers;
        [SerializeField]
        private RuntimeAnimatorController[] _allyAnimatorControllers;

        [Header("Allies")]
        [SerializeField]
        private RuntimeAnimatorController[] _enemyAnimatorControllers;

        /// <summary>
        /// The index is used directly, so a value outside 0 to Length minus 1 throws
        /// IndexOutOfRangeException; the enemy getter below behaves the same.
        /// </summary>
        public RuntimeAnimatorController GetAllyBattleAnimatorController(int index)
        {
            return _allyAnimatorControllers[index];
        }

        public RuntimeAnimatorController GetEnemyBattleAnimatorController(int index)
        {
            return _enemyAnimatorControllers[index];
        }
    }
}
