/*
 * Holds the outcome of one store purchase as a product id, a string result code, an error code, a
 * receipt and an optional signature.
 */
namespace AlleTro
{
	public class TransactionResult
	{
		private string productId;
        private string resultCode;
        private string errorCode;
		private string receipt;
        private string signature;

        public TransactionResult(string productId, string resultCode, string errorCode, string receipt)
		{
			this.productId = productId;
			this.resultCode = resultCode;
            this.errorCode = errorCode;
			this.receipt = receipt;
            // The four-argument form leaves the signature null; only the five-argument constructor
            // sets it.
            this.signature = null;
		}

		public TransactionResult(string productId, bool succeeded, string errorCode, string receipt, string signature) :
            this(productId, succeeded ? "Purchased" : "Failed", errorCode, receipt)
		{
            this.signature = signature;
		}

		public bool Succeeded
		{
			// Restored transactions count as successful too; any code other than Purchased or
			// Restored, such as Failed, does not.
			get { return resultCode == "Purchased" || Restored; }
		}

		public bool Restored
		{
			get { return resultCode == "Restored"; }
		}

		public string ResultCode
		{
			get { return resultCode; }
		}

		public string ProductId
		{
			get { return productId; }
		}

        public string ErrorCode
        {
            get { return errorCode; }
        }

		public string Receipt
		{
			get { return receipt; }
		}

        public string Signature
        {
            get { return signature; }
        }

        public void SetAsNoValidPurchase()
        {
            // Receipt and signature are kept; only the codes change, so Succeeded becomes false.
            resultCode = "Failed";
            errorCode = "VALIDATION_FAILED";
        }
    }
}
