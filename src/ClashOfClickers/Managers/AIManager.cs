/*
 * Runs each spawned fighter's per-tick logic, but only while the battle state is Playing, and
 * holds one instance of each fighter state. FixedUpdate checks that state. It then walks the four
 * spawned lists from GameBattleManager in a fixed order: ally warriors, enemy warriors, ally
 * heroes, enemy heroes.
 */
using System.Collections.Generic;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.Managers
{
	public class AIManager : Singleton<AIManager>
	{
		private int _listCount;

		public FighterState SearchingState { get; private set; }

		public FighterState ApproachingState { get; private set; }

		public FighterState AttackingOpponentState { get; private set; }

		public FighterState WaitingState { get; private set; }

		public FighterState EndingAttackState { get; private set; }

		/// <summary>
		/// The five states are built once, after base.Awake, so they exist before the first
		/// FixedUpdate. Each property holds a single object.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			SearchingState = new SearchingState();
			ApproachingState = new ApproachingState();
			AttackingOpponentState = new AttackingOpponentState();
			WaitingState = new WaitingState();
			EndingAttackState = new EndingAttackState();
		}

		private void FixedUpdate()
		{
			if (Singleton<GameBattleManager>.Instance.State == GameBattleManager.GameBattleState.Playing)
			{
				FixedUpdateManager();
			}
		}

		private void FixedUpdateManager()
		{
			CallUpdateMethodFor(Singleton<GameBattleManager>.Instance.WarriorAlliesSpawned);
			CallUpdateMethodFor(Singleton<GameBattleManager>.Instance.WarriorEnemiesSpawned);
			CallUpdateMethodFor(Singleton<GameBattleManager>.Instance.HeroAlliesSpawned);
			CallUpdateMethodFor(Singleton<GameBattleManager>.Instance.HeroEnemiesSpawned);
		}

		private void CallUpdateMethodFor(List<Fighter> fighterList)
		{
			_listCount = fighterList.Count;
			// Walking from the last index down means a fighter that removes itself during
			// UpdateMethod does not shift the entries still to be visited. For example, with 3
			// fighters, removing index 2 leaves indices 1 and 0 in place. The count is read once,
			// so fighters added during the loop wait until the next tick.
			for (int num = _listCount - 1; num >= 0; num--)
			{
				fighterList[num].UpdateMethod();
			}
		}
	}
}
