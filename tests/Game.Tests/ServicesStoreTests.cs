/*
 * Tests StoreController's purchase handling against the AndroidInAppPurchaseManager client.
 * StartStore resets the services, makes UserData, WizzoController and AnalyticsController, then
 * the store, and runs one frame so the store can connect. AssertNothingGranted is the shared check
 * for paths that must not pay out: no ads removal, no premium, no hints, no "trackPurchase" in the
 * log and no GameAnalytics event starting with "business".
 */
using System.Collections.Generic;
using System.IO;
using Assets.Scripts;
using Assets.Scripts.Utils;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

public class ServicesStoreTests
{
    /// <summary>
    /// The writer Fresh returns; AssertNothingGranted searches it for purchase tracking.
    /// </summary>
    private StringWriter _log;
    private UserData _userData;
    private StoreController _store;

    private void StartStore()
    {
        _log = ServicesSetup.Fresh();
        _userData = ServicesSetup.Make<UserData>();
        ServicesSetup.Make<WizzoController>();
        ServicesSetup.Make<AnalyticsController>();
        _store = ServicesSetup.Make<StoreController>();
        // The store connects during this frame, and IsInited is true afterwards.
        Host.Frame();
    }

    private void AssertNothingGranted()
    {
        Assert.False(_userData.AdsRemoved);
        Assert.False(_userData.IsPremium);
        Assert.Equal(0, _userData.HintsAvailable);
        Assert.DoesNotContain("trackPurchase", _log.ToString());
        Assert.DoesNotContain(GameAnalytics.Events, e => e.StartsWith("business"));
    }

    [Fact]
    public void ConnectingListsTheProductsAndGrantsNothing()
    {
        StartStore();

        Assert.True(_store.IsInited);
        AssertNothingGranted();
    }

    [Fact]
    public void PurchasesAnswerUnpaidAndGrantNothing()
    {
        StartStore();

        // Each request comes back unpaid, so none of the three product kinds may change UserData
        // or be tracked.
        _store.BuyRemoveAdsProduct(false);
        _store.BuyPremium(true);
        _store.BuyHintsProduct(3);

        AssertNothingGranted();
    }

    [Fact]
    public void PurchaseWhoseSignatureDoesNotVerifyGrantsNothingAndIsNotTracked()
    {
        StartStore();

        foreach (var id in new[] {StoreController.PremiumId, StoreController.RemoveAdsId, StoreController.Hints1Id})
        {
            // These purchases carry a signature that does not verify. Restoring them grants
            // nothing, yet the hint pack stays in the client's inventory because nothing consumed
            // it.
            AndroidInAppPurchaseManager.Client.AddPurchase(new GooglePurchaseTemplate
            {
                SKU = id, OrderId = "GPA.1", Token = "token", OriginalJson = "{\"productId\":\"" + id + "\"}", Signature = "c2lnbmF0dXJl"
            });
        }
        _store.RestorePurchases();

        AssertNothingGranted();
        Assert.True(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(StoreController.Hints1Id));
    }

    [Fact]
    public void ConsumedHintPackCreditsItsCountAndTheFourthRemovesAds()
    {
        StartStore();
        var client = AndroidInAppPurchaseManager.Client;
        client.AddPurchase(new GooglePurchaseTemplate {SKU = StoreController.Hints0Id});
        client.AddPurchase(new GooglePurchaseTemplate {SKU = StoreController.Hints3Id});

        // Consuming the Hints0Id pack credits its default count of 2 and keeps ads on.
        client.Consume(StoreController.Hints0Id);
        Assert.Equal(2, _userData.HintsAvailable);
        Assert.False(_userData.AdsRemoved);

        // The Hints3Id pack adds its default 120, so 2+120=122, and it also removes ads.
        client.Consume(StoreController.Hints3Id);
        Assert.Equal(122, _userData.HintsAvailable);
        Assert.True(_userData.AdsRemoved);
    }

    [Fact]
    public void PlayFabDataSetsHintCountsAndBadDataRestoresTheDefaults()
    {
        StartStore();

        // The keys amountInHint1 to amountInHint4 set the counts for Hints0Id to Hints3Id in that
        // order.
        _store.UpdatePlayFabData(new Dictionary<string, string>
        {
            {"amountInHint1", "3"}, {"amountInHint2", "9"}, {"amountInHint3", "20"}, {"amountInHint4", "150"}
        });
        Assert.Equal(new[] {3, 9, 20, 150}, Counts());

        // Because "many" does not parse, all four counts return to the defaults 2, 8, 18 and 120,
        // including the one whose "5" was valid.
        _store.UpdatePlayFabData(new Dictionary<string, string> {{"amountInHint1", "5"}, {"amountInHint2", "many"}});
        Assert.Equal(new[] {2, 8, 18, 120}, Counts());
    }

    private int[] Counts()
    {
        // Reads the counts in Hints0Id to Hints3Id order, matching the PlayFab keys amountInHint1
        // to amountInHint4.
        var counts = _store.HintsIdToCountDictionary;
        return new[] {counts[StoreController.Hints0Id], counts[StoreController.Hints1Id], counts[StoreController.Hints2Id], counts[StoreController.Hints3Id]};
    }
}
