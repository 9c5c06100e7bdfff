// Stands for the Android billing plugin's manager (AndroidInAppPurchaseManager, whose Client is the
// manager itself) and its inventory. The store answers unpaid: connecting and listing products succeed,
// with the game's store listing and nothing owned; a purchase answers with a failed result. Only a
// test's own call (AddPurchase) puts a purchase into the inventory. Nothing reaches a server.
using System;
using System.Collections.Generic;
using Assets.Scripts.Utils;
using UnityEngine;

public class AndroidInAppPurchaseManager
{
    private const int ResultOk = 0, ResultUserCanceled = 1, ResultItemNotOwned = 8;

    // The products listed for the game in the store's console, with their prices in US dollars.
    private static readonly string[] ListedIds = {StoreController.RemoveAdsId, StoreController.PremiumId,
        StoreController.Hints0Id, StoreController.Hints1Id, StoreController.Hints2Id, StoreController.Hints3Id};
    private static readonly float[] ListedPrices = {1.99f, 2.99f, 0.99f, 1.99f, 2.99f, 9.99f};

    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionRetrieveProducsFinished;
    public static event Action<BillingResult> ActionProductPurchased;
    public static event Action<BillingResult> ActionProductConsumed;

    public static AndroidInAppPurchaseManager Client { get; private set; } = new AndroidInAppPurchaseManager();

    public readonly AndroidInventory Inventory = new AndroidInventory();

    static AndroidInAppPurchaseManager()
    {
        Host.ResetHooks += () =>
        {
            Client = new AndroidInAppPurchaseManager();
            ActionBillingSetupFinished = ActionRetrieveProducsFinished = ActionProductPurchased = ActionProductConsumed = null;
        };
    }

    public void Connect()
    {
        ActionBillingSetupFinished?.Invoke(new BillingResult(ResultOk, "Billing service connected", null));
    }

    public void RetrieveProducDetails()
    {
        Inventory.Products.Clear();
        for (int i = 0; i < ListedIds.Length; i++)
        {
            Inventory.Products.Add(new GoogleProductTemplate
            {
                SKU = ListedIds[i],
                Price = ListedPrices[i],
                PriceAmountMicros = (long)Math.Round(ListedPrices[i] * 1000000.0),
                PriceCurrencyCode = "USD"
            });
        }
        ActionRetrieveProducsFinished?.Invoke(new BillingResult(ResultOk, "Products retrieved", null));
    }

    // No payment can be made here: every purchase is answered as not done.
    public void Purchase(string sku)
    {
        ActionProductPurchased?.Invoke(new BillingResult(ResultUserCanceled, "Purchase not paid", new GooglePurchaseTemplate {SKU = sku}));
    }

    public void Consume(string sku)
    {
        var purchase = Inventory.GetPurchaseDetails(sku);
        if (purchase == null)
        {
            ActionProductConsumed?.Invoke(new BillingResult(ResultItemNotOwned, "Item not owned", new GooglePurchaseTemplate {SKU = sku}));
            return;
        }
        Inventory.Purchases.Remove(purchase);
        ActionProductConsumed?.Invoke(new BillingResult(ResultOk, "Consumed", purchase));
    }

    // A purchase made outside the game, as a test's own call: the store puts it into the inventory
    // and reports it as purchased.
    public void AddPurchase(GooglePurchaseTemplate purchase)
    {
        Inventory.Purchases.Add(purchase);
        ActionProductPurchased?.Invoke(new BillingResult(ResultOk, "Purchased", purchase));
    }
}

public class AndroidInventory
{
    public readonly List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
    public readonly List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();

    public bool IsProductPurchased(string sku)
    {
        return GetPurchaseDetails(sku) != null;
    }

    public GooglePurchaseTemplate GetPurchaseDetails(string sku)
    {
        return Purchases.Find(p => p.SKU == sku);
    }

    public GoogleProductTemplate GetProductDetails(string sku)
    {
        return Products.Find(p => p.SKU == sku);
    }
}
