/*
 * Trades resource 1 for units and back: producing charges cost times amount and adds the units and
 * strength, while unproducing refunds that total and removes them.
 */
using ClashOfClickers;
public class UnitsBuilding : Building
{
	public override void Produce(ClashOfClickers.Managers.GameBuilderManager.BuildingType type, int amount, ClashOfClickers.CocDouble cost, int strengthInc)
	{
		ClashOfClickers.Managers.GameBuilderManager.Instance.UpdateResource1(-cost * amount);
		ClashOfClickers.Managers.UserManager.Instance.IncreaseUnit(type, amount, strengthInc);
	}

	public override void UnProduce(ClashOfClickers.Managers.GameBuilderManager.BuildingType type, int amount, ClashOfClickers.CocDouble cost, int strengthDec)
	{
		// Same arguments as Produce with the signs flipped, so it reverses a Produce; for example,
		// amount 3 at cost 10 refunds 30.
		ClashOfClickers.Managers.GameBuilderManager.Instance.UpdateResource1(cost * amount);
		ClashOfClickers.Managers.UserManager.Instance.IncreaseUnit(type, -amount, -strengthDec);
	}
}
