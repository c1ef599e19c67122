/*
 * Upgrade resource configuration in two shapes with no calculation of their own.
 * DocUpgradeResources holds per-resource parameters: for cost 1 a base ratio, a multiplier, a
 * starting cost and a float factor; for cost 2 only a starting cost and a float factor.
 * DocUpgradeResourcesLevel holds one level's two costs, resource ratio and level number. Both
 * carry the same Index and Name pair.
 */
using System;

namespace ClashOfClickers.Documents
{
	public class DocUpgradeResources
	{
		int _index;
		string _name = string.Empty;
		
		/// <summary>
		/// These CocDouble fields start from 0 converted to CocDouble, so a getter read before any
		/// set returns that zero rather than the type's default.
		/// </summary>
		CocDouble _baseRatioC1 = 0;
		CocDouble _multFactorC1 = 0;
		CocDouble _startingCostC1 = 0;
		float _multCostFactorC1;
		CocDouble _startingCostC2 = 0;
		float _multCostFactorC2;

		public int Index
		{
			get { return _index; }
			set { _index = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// BaseC1 reads and writes _baseRatioC1; the property and field names differ.
		/// </summary>
		public CocDouble BaseC1
		{
			get { return _baseRatioC1; }
			set { _baseRatioC1 = value; }
		}

		public CocDouble MultFactorC1
		{
			get { return _multFactorC1; }
			set { _multFactorC1 = value; }
		}

		public CocDouble StartingCostC1
		{
			get { return _startingCostC1; }
			set { _startingCostC1 = value; }
		}

		public float MultCostFactorC1
		{
			get { return _multCostFactorC1; }
			set { _multCostFactorC1 = value; }
		}


		public CocDouble StartingCostC2
		{
			get { return _startingCostC2; }
			set { _startingCostC2 = value; }
		}

		public float MultCostFactorC2
		{
			get { return _multCostFactorC2; }
			set { _multCostFactorC2 = value; }
		}
	}

	public class DocUpgradeResourcesLevel
	{
		int _index;
		string _name = string.Empty;
		/// <summary>
		/// Same zero start as above, so an unset level row reports zero costs and ratio.
		/// </summary>
		CocDouble _cost1 = 0;
		CocDouble _cost2 = 0;
		CocDouble _resourceRatio = 0;
		int _level;

		public int Index
		{
			get { return _index; }
			set { _index = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public CocDouble Cost1
		{
			get { return _cost1; }
			set { _cost1 = value; }
		}

		public CocDouble Cost2
		{
			get { return _cost2; }
			set { _cost2 = value; }
		}

		public CocDouble ResourceRatio
		{
			get { return _resourceRatio; }
			set { _resourceRatio = value; }
		}

		public int Level
		{
			get { return _level; }
			set { _level = value; }
		}
	}
}
