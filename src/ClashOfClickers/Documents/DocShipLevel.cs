/*
 * Ship level record with a level number, strength cap, evolve value and required resource amount.
 */
namespace ClashOfClickers.Documents
{
	public class DocShipLevel
	{
		private int						_level;
		private int 					_strengthCap;
		private int						_evolve;
		/// <summary>
		/// The only field with an initializer, set from 0.0 through CocDouble's implicit conversion
		/// from double; the three ints start at 0.
		/// </summary>
		private CocDouble				_reqResource		= 0.0;

		#region Getters and Setters
		public int Level
		{
			get { return _level; }
			set
			{
				_level = value;
			}
		}
		
		public int StrengthCap
		{
			get { return _strengthCap; }
			set
			{
				_strengthCap = value;
			}
		}

		public int Evolve
		{
			get { return _evolve; }
			set { _evolve = value; }
		}

		public CocDouble ReqResource
		{
			get { return _reqResource; }
			set { _reqResource = value; }
		}
		#endregion
	}
}
