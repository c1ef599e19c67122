using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using AlleTro;
using TaldeNor.DesignPatterns;

namespace PluginsTemplate.Managers
{
	/// <summary>
	/// Registers store products with the native bridge, forwards purchase and consume results to
	/// static events, and reports prices once the store is loaded.
	/// </summary>
	public class InAppsManager : Manager<InAppsManager>
	{
		/// <summary>
		/// Returned as the price text whenever a product or the store connection is not ready.
		/// </summary>
		public static readonly string NULL_PRICE = "-";

		//Evento disparado cuando se efecta una compra
		public static Action<string> OnProductBought = null;

		//Evento disparado cuando no se efecta una compra correctamente
		public static Action<string> OnProductNotBought = null;

		//Evento disparado cuando un producto es consumido
		public static Action<string> OnProductConsumed = null;

		//Evento que notifica que ha finalizado el proceso de compra (sea exitoso o no)
		public static Action OnTransactionCompleted = () =>
		{
		};

		//Evento que notifica que el proceso de compra ha iniciado
		public static Action OnTransactionStarted = () =>
		{
		};

		//Evento que trae listado de compras realizadas y disponibles
		public static Action<List<string>, List<string>> OnProductRetrieved = null;

		#region fields

		[SerializeField] private List<string> _IDs;
		[SerializeField] private string[] _names;

		/// <summary>
		/// The placeholder value is passed to the bridge unchanged unless it is replaced in the
		/// inspector or through Base64.
		/// </summary>
		[SerializeField] private string _base64Code = "YOUR_BILLING_PUBLIC_KEY_BASE64";

		private string _prefix = string.Empty;

		#endregion

		#region properties

		public string Base64
		{
			set { _base64Code = value; }
			get { return _base64Code; }
		}

		/// <summary>
		/// Built lazily from the application identifier. Example: "com.x.game" gives the prefix
		/// "com.x.game.".
		/// </summary>
		public string Prefix
		{
			get
			{
				// An empty prefix is rebuilt on every call, so it is never cached as empty.
				if (string.IsNullOrEmpty(_prefix))
				{
					_prefix = Application.identifier + ".";
				}

				return _prefix;
			}
		}
		
		#endregion

		#region Mono

		/// <summary>
		/// Startup's chain starts this manager, once PurchasesManager listens to its events.
		/// </summary>
		protected override bool InitOnAwake
		{
			get { return false; }
		}

		public override void Init()
		{
			base.Init();

			Debug.Log("Inicialización InAppsManager...");
			// Ids are lowercased in place, so all later lookups (GetProductID, GetNameOf,
			// IsProductPurchased) use the lowercase form.
			for (int i = 0; i < _IDs.Count; i++)
			{
				_IDs[i] = _IDs[i].ToLower();
				Bridge.addProduct(Prefix + _IDs[i]);
			}

			Bridge.setBase64(_base64Code);

			// Listeners are registered before loadStore, so events from loading the store are
			// delivered.
			Bridge.addEventListener("ON_PRODUCT_PURCHASED");

			Bridge.addEventListener("ON_PRODUCT_CONSUMED");
			Bridge.OnProductConsumed += onProductConsumed;

			Bridge.addEventListener("ON_BILLING_SETUP_FINISHED");
			Bridge.OnBillingConnected += this.onBillingConnected;

			Bridge.EnableImmersiveMode();
			Bridge.OnTransactionComplete += this.onTransactionComplete;

			Bridge.SubscribeInAppPurchases();

			Bridge.loadStore();
		}

		#endregion

		#region public functions

		/// <summary>
		/// Realiza la transacción de compra de un producto.
		/// </summary>
		/// <param name="productId">Product identifier.</param>
		public void BuyProduct(string productId)
		{
			Bridge.buyProduct(productId);
			OnTransactionStarted();
		}

		/// <summary>
		/// Get the String format price
		/// </summary>
		/// <returns>The string price.</returns>
		/// <param name="productId">Product identifier.</param>
		public string GetStringPrice(string productId)
		{
			// The bridge must be connected and the store loaded, otherwise the product is treated
			// as missing.
			if (Bridge.GetProductById(productId) != null && Bridge.IsConnected && Bridge.IsStoreLoaded)
			{
				return Bridge.GetProductById(productId).GetPrice() + "";
			}

			return NULL_PRICE;
		}

		/// <summary>
		/// Get the cost of a product
		/// </summary>
		/// <returns>The price.</returns>
		/// <param name="productId">Product identifier.</param>
		public float GetPrice(string productId)
		{
			if (Bridge.GetProductById(productId) != null && Bridge.IsConnected && Bridge.IsStoreLoaded)
			{
				return Bridge.GetProductById(productId).GetPrice();
			}

			// A price of 0 means not available, not a free product.
			return 0;
		}

		/// <summary>
		/// Gets the name of the product currency. Retorna un string vacío si no
		/// encuentra el símbolo o si por alguna razón no trae data.
		/// Por esta razón, debe siempre usarse GetStringPrice conjuntamente para mostrar
		/// el precio del producto
		/// </summary>
		/// <returns>The product currency symbol.</returns>
		/// <param name="productId">Product identifier.</param>
		public string GetProductCurrencySymbol(string productId)
		{
			if (Bridge.IsConnected && Bridge.IsStoreLoaded)
			{
				ProductTemplate productValue = Bridge.GetProductById(productId);
				if (productValue != null)
				{
					// Takes the first run of characters that are not digits, commas, dots or
					// spaces. Example: "US$ 1.99" gives "US$", and "1,99 €" gives "€".
					Regex rgx = new Regex("([^\\d,. ]+)");
					Match match = rgx.Match(productValue.LocalizedPrice);
					if (match.Success)
					{
						return match.Groups[1].Value;
					}
				}
			}

			return String.Empty;
		}

		/// <summary>
		///Retorna el identificador de un producto por índice
		/// </summary>
		/// <returns>Retorna el identificador del producto por índice</returns>
		/// <param name="i">índice del producto en el listado</param>
		public string GetProductID(int i)
		{
			// Reads _prefix directly, not Prefix, so before anything has used Prefix this returns
			// the bare id.
			return _prefix + _IDs[i];
		}

		/// <summary>
		/// Get the products list count
		/// </summary>
		/// <returns>The products count.</returns>
		public int GetProductsCount()
		{
			return _IDs.Count;
		}
		
		/// <summary>
		/// Get the name of a product, from his productId
		/// </summary>
		/// <returns>The name of product.</returns>
		/// <param name="productId">Product identifier.</param>
		public string GetNameOf(string productId)
		{
			// Also relies on _prefix. An id not in the list makes IndexOf return -1 and the array
			// access throw; _names must be kept parallel to _IDs.
			string itemId = productId.Replace(_prefix, string.Empty);
			return _names[_IDs.IndexOf(itemId)];
		}

		#endregion

		#region private functions

		//Evento generador de la finalización de la compra (exitosa o no) 
		private void onTransactionComplete(string state, string productId, string error, bool isSuccess)
		{
			if (isSuccess)
			{
				UnlockProducts(productId, false);
			}
			else
			{
				// User cancellation and the setup-finished code show no message, but still raise
				// OnProductNotBought below.
				if (error == "ON_BILLING_SETUP_FINISHED" || error == "BILLINGHELPERR_USER_CANCELLED")
				{
				}
				else if (error == "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE")
				{
					Bridge.showMessage("Purchase Failed",
						"An error occurred while handling your purchase. Please try again later.");
				}
				else if (error == "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED")
				{
					Bridge.showMessage("Purchase Failed", "You have already purchased this item.");
				}
				else if (error == "BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE" ||
				         error == "BILLING_RESPONSE_RESULT_DEVELOPER_ERROR" || error == "BILLING_RESPONSE_RESULT_ERROR" ||
				         error == "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED")
				{
					Bridge.showMessage("Purchase Failed",
						"An error occurred while handling your purchase. Please try again later.");
				}

				if (OnProductNotBought != null)
				{
					OnProductNotBought(productId);
				}
			}

			// Raised for every transaction, successful or not, after the bought or not-bought
			// event.
			OnTransactionCompleted();
		}

		//Evento que trae estado de consumido de un producto
		public void onProductConsumed(bool isSuccess, string productIdentifier, string error)
		{
			if (isSuccess)
			{
				if (OnProductConsumed != null)
				{
					OnProductConsumed(productIdentifier);
				}
			}
			else
			{
				if (error == "ON_BILLING_SETUP_FINISHED" || error == "BILLINGHELPERR_USER_CANCELLED")
				{
				}
				else if (error == "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE")
				{
					Bridge.showMessage("Purchase Failed",
						"An error occurred while handling your purchase. Please try again later.");
				}
				else if (error == "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED")
				{
					Bridge.showMessage("Purchase Failed",
						"An error occurred while handling your purchase. Please try again later.");
				}
				else if (error == "BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE" ||
				         error == "BILLING_RESPONSE_RESULT_DEVELOPER_ERROR" || error == "BILLING_RESPONSE_RESULT_ERROR" ||
				         error == "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED")
				{
					Bridge.showMessage("Purchase Failed",
						"An error occurred while handling your purchase. Please try again later.");
				}
			}
		}

		private void onRestoreComplete(bool resultIsSucceeded)
		{
		}

		//Actívala compra.
		private void UnlockProducts(string productIdentifier, bool isRestore)
		{
			//Comprueba que se haya comprado el item
			ProductTemplate product = Bridge.GetProductById(productIdentifier);

			if (!isRestore)
			{
				if (OnProductBought != null)
				{
					OnProductBought(productIdentifier);
				}
			}

			if (!isRestore && product != null)
			{
				// Analytics records one unit per purchase, using the bridge's price and currency
				// code for the product.
				Singleton<AnalyticsManager>.Instance.SendEventRealMoneyPurchase(productIdentifier, 1, "Store", product.GetPrice(),
					product.GetCurrencyCode());				
			}
		}

		//Chequea la respuesta del server, luego de haber conectado
		private void onBillingConnected(bool isSuccess)
		{
			// The handler removes itself on its first call, so product retrieval is attempted once
			// per Init.
			Bridge.OnBillingConnected -= this.onBillingConnected;

			if (isSuccess)
			{
				Bridge.addEventListener("ON_RETRIEVE_PRODUC_FINISHED");
				Bridge.OnRetrieveProductFinished += this.onRetriveProductsFinised;
				Bridge.RetrieveProducDetails();
			}
		}

		//Chequea si los productos se retornan correctamente
		private void onRetriveProductsFinised(bool isSuccess)
		{
			Bridge.OnRetrieveProductFinished -= this.onRetriveProductsFinised;
			if (isSuccess)
			{
				// Every configured id lands in exactly one of the two lists, each with the full
				// prefix.
				List<string> itemsPurchased = new List<string>();
				List<string> itemsNotPurchased = new List<string>();

				for (int i = 0; i < _IDs.Count; i++)
				{
					if (Bridge.IsProductPurchased(Prefix + _IDs[i]))
					{
						itemsPurchased.Add(Prefix + _IDs[i]);
					}
					else
					{
						itemsNotPurchased.Add(Prefix + _IDs[i]);
					}
				}

				if (OnProductRetrieved != null)
				{
					OnProductRetrieved(itemsPurchased, itemsNotPurchased);
				}
			}
		}

		#endregion
	}
}
