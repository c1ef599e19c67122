namespace ClashOfClickers.Documents
{
	public class DocSpecialOffer
	{
		public int Id { get; set; }
		public string Name { get; set; }
		//Index to item in shop
		public int ProductIndex { get; set; }
		/// <summary>
		/// A ProductIndex of -1 marks the offer as free, with no shop product behind it.
		/// </summary>
		public bool IsFree { get => ProductIndex == -1; }
		public bool Active { get; set; }

		//Global parametres

		public int MaxBuys { get; set; }
		/// <summary>
		/// Global limits and timing for the offer; the durations are kept in minutes as floats.
		/// </summary>
		public int TimesValue { get; set; }
		public int MinStage { get; set; }
		public float MinutesFirstTime { get; set; }
		public float MinutesDuration { get; set; }
		public float MinutesNextTime { get; set; }

		//Reward Item
		public string Item1Type { get; set; }
		public int Item1Id { get; set; }
		public string Item2Type { get; set; }
		public int Item2Id { get; set; }
		public string Item3Type { get; set; }
		public int Item3Id { get; set; }


		//Presentation

		//0 32x40, 1 32x24, 2+ always use 32x24
		public int StyleImage { get; set; }
		//0 default 1 gold 2 violet
		public int StyleColors { get; set; }
		//Arrangement of new offers
		public int[] NewOfferOrder { get; set; }
	}
}
