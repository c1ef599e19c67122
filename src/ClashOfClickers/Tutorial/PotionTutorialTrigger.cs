namespace ClashOfClickers.Tutorial
{
	/// <summary>
	/// The free lessons, in the order of the saved CompletedFreeTutorials flags: apples, potions,
	/// prestige.
	/// </summary>
	public enum PotionTutorialTrigger
	{
		APPLES_BUILDING_POPUP,
		BATTERIES_BUILDING_POPUP,
		PRESTIGE_1_BUILDING_POPUP
	}
}
