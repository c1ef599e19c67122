using UnityEngine;
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;

namespace ClashOfClickers.UI
{
	/// <summary>
	/// The battlefield's terrain: one variant per stage, in stage order; later stages keep the
	/// last variant.
	/// </summary>
	public class BattleEnvironmentSetup : MonoBehaviour
	{
		[SerializeField] GameObject[] _terrains;

		/// <summary>
		/// Shows the terrain of the user's stage and hides the others.
		/// </summary>
		public void Setup()
		{
			int terrain = Mathf.Clamp(Singleton<UserManager>.Instance.Stage, 1, _terrains.Length) - 1;
			for (int i = 0; i < _terrains.Length; i++)
			{
				_terrains[i].SetActive(i == terrain);
			}
		}
	}
}
