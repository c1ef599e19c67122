namespace AlleTro {
    public class ProductTemplate {

        public string SKU;
        public float price;
        public string title;
        public string description;
        /// <summary>
        /// One unit is 1,000,000 micros, so 1990000 means 1.99 in priceCurrencyCode.
        /// </summary>
        public long priceAmountMicros; //The price in micro-units as retrieved from the store
        public string priceCurrencyCode; //The ISO 4217 code for the currency of the micro-unit price
        public string LocalizedPrice; // The locale-specific representation of the price, including currency symbol, decimal mark, and grouping seperator, suitable for display
        public string originalJson; //The original json string sent back from the store

        /// <summary>
        /// Copies every field from the Google product. The price is kept both as a float and in
        /// micro-units.
        /// </summary>
        public static ProductTemplate Cast(GoogleProductTemplate androidProduct) {

            ProductTemplate ct = new ProductTemplate();

            ct.SKU = androidProduct.SKU;
            ct.price = androidProduct.Price;
            ct.title = androidProduct.Title;
            ct.description = androidProduct.Description;
            ct.priceAmountMicros = androidProduct.PriceAmountMicros;
            ct.priceCurrencyCode = androidProduct.PriceCurrencyCode;
            ct.LocalizedPrice = androidProduct.LocalizedPrice;
            ct.originalJson = androidProduct.OriginalJson;

            return ct;
        }

		/// <summary>
		/// Returns the float copied from the store, not a value derived from priceAmountMicros.
		/// </summary>
		public float GetPrice()
		{
			return price;
		}

		public string GetCurrencyCode()
		{
			return priceCurrencyCode;
		}
	}
}
