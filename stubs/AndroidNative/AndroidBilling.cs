// Stands in for Android Native's Google Play billing (AndroidInAppPurchaseManager, AndroidInventory,
// BillingResult, GoogleProductTemplate, GooglePurchaseTemplate). There is no store here: connecting
// and retrieving succeed, and a purchase answers unpaid (it fails as not bought, "billing
// unavailable") unless a test's own call, AllowTestPurchase, has made that product id purchasable.
// Only such products have details and can be bought and consumed. Results arrive on the next frame,
// as the store's would.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class GoogleProductTemplate
{
    public string SKU;
    public string Title;
    public string Description;
    public long PriceAmountMicros;
    public string PriceCurrencyCode;
    public string LocalizedPrice;
    public string OriginalJson;

    public float Price
    {
        get { return PriceAmountMicros / 1000000f; }
    }
}

public class GooglePurchaseTemplate
{
    public string SKU;
    public string OrderId;
    public string Token;
    public string DeveloperPayload;
    public string Signature;
    public string OriginalJson;
}

public static class BillingResponseCodes
{
    public const int BILLING_RESPONSE_RESULT_OK = 0;
    public const int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = 3;
    public const int BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED = 7;
    public const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8;
}

public class BillingResult
{
    /// <summary>One of BillingResponseCodes; Message holds its name.</summary>
    public int Response { get; private set; }
    public string Message { get; private set; }
    public GooglePurchaseTemplate Purchase { get; private set; }

    public bool IsSuccess
    {
        get { return Response == BillingResponseCodes.BILLING_RESPONSE_RESULT_OK; }
    }

    public bool IsFailure
    {
        get { return !IsSuccess; }
    }

    public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
    {
        Response = response;
        Message = message;
        Purchase = purchase;
    }
}

public class AndroidInventory
{
    public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
    public List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();

    public bool IsProductPurchased(string SKU)
    {
        return GetPurchaseDetails(SKU) != null;
    }

    public GoogleProductTemplate GetProductDetails(string SKU)
    {
        return Products.Find(p => p.SKU == SKU);
    }

    public GooglePurchaseTemplate GetPurchaseDetails(string SKU)
    {
        return Purchases.Find(p => p.SKU == SKU);
    }
}

public class AndroidInAppPurchaseManager : SA.Common.Pattern.Singleton<AndroidInAppPurchaseManager>
{
    private static readonly HashSet<string> _testPurchasable = new HashSet<string>();

    public static event Action<BillingResult> ActionBillingSetupFinished = delegate { };
    public static event Action<BillingResult> ActionRetrieveProducsFinished = delegate { };
    public static event Action<BillingResult> ActionProductPurchased = delegate { };
    public static event Action<BillingResult> ActionProductConsumed = delegate { };

    private readonly List<string> _products = new List<string>();
    private readonly Queue<Action> _pending = new Queue<Action>();
    private readonly AndroidInventory _inventory = new AndroidInventory();

    public static AndroidInAppPurchaseManager Client
    {
        get { return Instance; }
    }

    public AndroidInventory Inventory
    {
        get { return _inventory; }
    }

    public bool IsConnected { get; private set; }
    public bool IsInventoryLoaded { get; private set; }

    /// <summary>
    /// Test hook: from now on the store sells this product id (with blank details) and a purchase
    /// of it succeeds. Nothing else in the build calls it.
    /// </summary>
    public static void AllowTestPurchase(string SKU)
    {
        _testPurchasable.Add(SKU);
    }

    public void AddProduct(string SKU)
    {
        if (!_products.Contains(SKU)) _products.Add(SKU);
    }

    public void Connect(string base64EncodedPublicKey)
    {
        // The public key is ignored in this stub, unlike Google Play billing, which uses it to
        // check the signature of each purchase.
        Debug.Log("[Billing] Connect");
        Later(() =>
        {
            IsConnected = true;
            ActionBillingSetupFinished(Ok(null));
        });
    }

    public void RetrieveProducDetails()
    {
        Debug.Log("[Billing] RetrieveProducDetails");
        Later(() =>
        {
            foreach (string sku in _products)
            {
                if (_testPurchasable.Contains(sku) && _inventory.GetProductDetails(sku) == null)
                    _inventory.Products.Add(new GoogleProductTemplate { SKU = sku, Title = sku, Description = string.Empty, PriceCurrencyCode = string.Empty, LocalizedPrice = string.Empty, OriginalJson = "{}" });
            }
            IsInventoryLoaded = true;
            ActionRetrieveProducsFinished(Ok(null));
        });
    }

    public void Purchase(string SKU, string DeveloperPayload = "")
    {
        Debug.Log("[Billing] Purchase " + SKU);
        Later(() =>
        {
            if (!_testPurchasable.Contains(SKU))
            {
                ActionProductPurchased(Fail(BillingResponseCodes.BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE, "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE", SKU));
            }
            else if (_inventory.IsProductPurchased(SKU))
            {
                ActionProductPurchased(Fail(BillingResponseCodes.BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED, "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED", SKU));
            }
            else
            {
                // Signature stays empty in this stub, whereas Google Play signs the JSON of each
                // purchase it returns.
                var purchase = new GooglePurchaseTemplate { SKU = SKU, OrderId = Guid.NewGuid().ToString(), Token = Guid.NewGuid().ToString(), DeveloperPayload = DeveloperPayload, Signature = string.Empty };
                purchase.OriginalJson = JsonConvert.SerializeObject(new { orderId = purchase.OrderId, packageName = Application.identifier, productId = SKU, purchaseState = 0, developerPayload = DeveloperPayload, purchaseToken = purchase.Token });
                _inventory.Purchases.Add(purchase);
                ActionProductPurchased(Ok(purchase));
            }
        });
    }

    public void Consume(string SKU)
    {
        Debug.Log("[Billing] Consume " + SKU);
        Later(() =>
        {
            GooglePurchaseTemplate purchase = _inventory.GetPurchaseDetails(SKU);
            if (purchase == null)
            {
                ActionProductConsumed(Fail(BillingResponseCodes.BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED, "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED", SKU));
                return;
            }
            _inventory.Purchases.Remove(purchase);
            ActionProductConsumed(Ok(purchase));
        });
    }

    private void Update()
    {
        for (int n = _pending.Count; n > 0; n--) _pending.Dequeue()();
    }

    private void Later(Action action)
    {
        _pending.Enqueue(action);
    }

    private static BillingResult Ok(GooglePurchaseTemplate purchase)
    {
        return new BillingResult(BillingResponseCodes.BILLING_RESPONSE_RESULT_OK, "BILLING_RESPONSE_RESULT_OK", purchase);
    }

    private static BillingResult Fail(int response, string message, string SKU)
    {
        Debug.Log("[Billing] " + SKU + ": " + message);
        return new BillingResult(response, message, new GooglePurchaseTemplate { SKU = SKU });
    }
}
