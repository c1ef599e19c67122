/*
 * Data for one perk tied to an upgrade: the level it needs, a cost factor, an
 * EconomyManager.PerkTypes value with an int subtype, a float modifier and a text.
 */
namespace ClashOfClickers.Documents
{
	public class DocUpgradePerk
	{
		int _requiredUpgradeLevel;
		/// <summary>
		/// Starts as an empty string, so Description is not null unless a caller sets it to null.
		/// </summary>
		string _description = string.Empty;
		EconomyManager.PerkTypes _perkType;
		int _subType;
		float _modifierValue;

		public int RequiredUpgradeLevel
		{
			get { return _requiredUpgradeLevel; }
			set { _requiredUpgradeLevel = value; }
		}

		public float FactorCost { get; set; }

		public EconomyManager.PerkTypes PerkType
		{
			get { return _perkType; }
			set { _perkType = value; }
		}

		public int SubType
		{
			get { return _subType; }
			set { _subType = value; }
		}

		public float ModifierValue
		{
			get { return _modifierValue; }
			set { _modifierValue = value; }
		}

		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}
	}
}
