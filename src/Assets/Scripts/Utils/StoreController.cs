/*
 * Wraps Android in-app billing for the ad-removal, premium and four hint-pack products, and
 * applies their effects to UserData. Start subscribes to billing events and connects. A successful
 * connection requests product details, which marks the store ready and re-applies owned items. A
 * finished purchase is checked against its signature, reported to the Wizzo and analytics
 * controllers, and then either granted at once (ad removal, premium) or consumed (hint packs).
 * Hints are credited only when the consume event arrives, using the counts in
 * HintsIdToCountDictionary. The Buy methods record where a purchase started so that the purchase
 * event can report it.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Utils.Store;
using UnityEngine;

namespace Assets.Scripts.Utils
{
public class StoreController : MonoBehaviour
{
	/// <summary>
	/// Key passed to AndroidIAPSecurity.Verify with the purchase JSON and signature in each
	/// VerifiedAndroidPurchase check.
	/// </summary>
	private const string LicenseKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	public const string RemoveAdsId = "com.brirelia.roofbot.removeads";
	public const string Hints0Id = "com.brirelia.roofbot.hintpack1";
	public const string Hints1Id = "com.brirelia.roofbot.hintpack2";
	public const string Hints2Id = "com.brirelia.roofbot.hintpack3";
	public const string Hints3Id = "com.brirelia.roofbot.hintpack4";
	public const string PremiumId = "com.brirelia.roofbot.premium";
	/// <summary>
	/// No case in OnProductPurchased matches this id, so buying it only logs the result and grants
	/// nothing.
	/// </summary>
	public const string ANDROID_TEST_ID = "android.test.purchased";

	private bool _isInited;
	/// <summary>
	/// Number of hints granted per hint-pack id when that pack is consumed. Awake fills it with
	/// defaults and UpdatePlayFabData overwrites it. Every hint id needs an entry, or the indexer
	/// in OnProductConsumed throws KeyNotFoundException.
	/// </summary>
	public readonly Dictionary<String, int> HintsIdToCountDictionary = new Dictionary<String, int>();
	/// <summary>
	/// Cart-type label ("intro" or "popup") set by BuyRemoveAdsProduct and sent with the ad-removal
	/// purchase event; null until that method has run.
	/// </summary>
	private string _removeAdsSource;
	/// <summary>
	/// Cart-type label ("intro" or "map") set by BuyPremium and sent with the premium purchase
	/// event; null until that method has run.
	/// </summary>
	private string _premiumSource;

	/// <summary>
	/// Looked up once in Start. If a controller is not in the scene, FindObjectOfType returns null
	/// and later calls through the field throw.
	/// </summary>
	private AnalyticsController _analyticsController;
	private WizzoController _wizzoController;
	private ProcessingScreenController _processingScreenController;

	/// <summary>
	/// Turns true after a successful product retrieval and is never set back to false.
	/// </summary>
	public bool IsInited
	{
		get
		{
			return _isInited;
		}
	}

	private void Awake()
	{
		// Defaults are set here, before Start connects billing, so the hint counts exist before
		// any consume callback reads them.
		SetDefauldValues();
	}

	// Use this for initialization
	private void Start()
	{
		// Kept across scene loads so the object behind the static billing event handlers stays
		// alive.
		DontDestroyOnLoad(gameObject);

		_analyticsController = FindObjectOfType<AnalyticsController>();
		_wizzoController = FindObjectOfType<WizzoController>();
		_processingScreenController = FindObjectOfType<ProcessingScreenController>();

		// Handlers are attached before Connect so the setup result reaches OnBillingConnected.
		AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
		AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
		AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
		AndroidInAppPurchaseManager.Client.Connect();
	}

	private void OnBillingConnected(BillingResult billingResult)
	{
		// Detaches itself so that a later setup event cannot start a second product retrieval.
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

		if (billingResult.IsSuccess)
		{
			// Products are retrieved only after a successful connection. On failure the store
			// stays uninitialised and only the response is logged.
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
			AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
		}

		Debug.Log("Connection Responce: " + billingResult.Response + " " + billingResult.Message);
	}

	private void OnRetrieveProductsFinised(BillingResult billingResult)
	{
		// Detaches after one result. RestorePurchases attaches the handler again for each new
		// retrieval.
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;

		if (billingResult.IsSuccess)
		{
			// Set on any successful retrieval, even when no product is owned.
			_isInited = true;
			// One else-if chain, so at most one owned product is acted on per call, checked in the
			// order ad removal, premium, then hint packs 0 to 3. Each check also requires a valid
			// signature. Owned hint packs are consumed here so that OnProductConsumed credits
			// their hints. Premium found here sets IsPremium but adds no hints.
			if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(RemoveAdsId) && VerifiedAndroidPurchase(RemoveAdsId))
			{
				FindObjectOfType<UserData>().AdsRemoved = true;
			}
			else if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(PremiumId) && VerifiedAndroidPurchase(PremiumId))
			{
				FindObjectOfType<UserData>().IsPremium = true;
			}
			else if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(Hints0Id) && VerifiedAndroidPurchase(Hints0Id))
			{
				AndroidInAppPurchaseManager.Client.Consume(Hints0Id);
			}
			else if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(Hints1Id) && VerifiedAndroidPurchase(Hints1Id))
			{
				AndroidInAppPurchaseManager.Client.Consume(Hints1Id);
			}
			else if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(Hints2Id) && VerifiedAndroidPurchase(Hints2Id))
			{
				AndroidInAppPurchaseManager.Client.Consume(Hints2Id);
			}
			else if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(Hints3Id) && VerifiedAndroidPurchase(Hints3Id))
			{
				AndroidInAppPurchaseManager.Client.Consume(Hints3Id);
			}
		}

		Debug.Log("Connection Response: " + billingResult.Response + " " + billingResult.Message);
	}

	/// <summary>
	/// Fetches the stored purchase record for the id and checks it with the signature overload
	/// below.
	/// </summary>
	private bool VerifiedAndroidPurchase(string id)
	{
		var template = AndroidInAppPurchaseManager.Client.Inventory.GetPurchaseDetails(id);
		return VerifiedAndroidPurchase(template);
	}

	/// <summary>
	/// Callers ignore a purchase whose signed JSON fails verification against LicenseKey.
	/// </summary>
	private bool VerifiedAndroidPurchase(GooglePurchaseTemplate template)
	{
		return AndroidIAPSecurity.Verify(template.OriginalJson, template.Signature, LicenseKey);
	}

	/// <summary>
	/// Credits hints once the billing client confirms consumption. Consumption is requested from
	/// OnProductPurchased for a new pack and from OnRetrieveProductsFinised for an owned one. Any
	/// other SKU is ignored.
	/// </summary>
	private void OnProductConsumed(BillingResult billingResult)
	{
		switch (billingResult.Purchase.SKU)
		{
			case Hints0Id:
			case Hints1Id:
			case Hints2Id:
			case Hints3Id:
				// The largest pack, Hints3Id, also removes ads.
				if (billingResult.Purchase.SKU == Hints3Id)
				{
					FindObjectOfType<UserData>().AdsRemoved = true;
				}
				// The count comes from HintsIdToCountDictionary; for example, Hints1Id adds 8
				// under the defaults.
				FindObjectOfType<UserData>().HintsAvailable += HintsIdToCountDictionary[billingResult.Purchase.SKU];
				break;
		}
	}

	private void OnProductPurchased(BillingResult billingResult)
	{
		// Price, currency and SKU come from the inventory's product details, while the order id,
		// token, JSON and signature come from the purchase itself.
		var template = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(billingResult.Purchase.SKU);

		// A failed result or a bad signature is logged and nothing is granted or reported.
		if (!billingResult.IsSuccess || !VerifiedAndroidPurchase(billingResult.Purchase))
		{
			Debug.Log("OnProductPurchased: NotVerified" + billingResult.Purchase.OriginalJson);
			return;
		}

		Debug.Log("OnProductPurchased: " + billingResult.Purchase.OriginalJson);
		switch (billingResult.Purchase.SKU)
		{
			case RemoveAdsId:
				Debug.Log("WIZZO Purchase Data - " + template.Price.ToString() + " " + template.PriceCurrencyCode + " " + billingResult.Purchase.OrderId + " " + Wizzo.PURCHASETYPE.REMOVE_ADS + " " + template.SKU + " " + billingResult.Purchase.OriginalJson);
				_wizzoController.TrackPurchase(
					template.Price,
					template.PriceCurrencyCode,
					billingResult.Purchase.OrderId,
					Wizzo.PURCHASETYPE.REMOVE_ADS,
					template.SKU,
					billingResult.Purchase.Token);
				// Ad removal is granted at once and never consumed, so it stays owned and is found
				// again on the next product retrieval.
				FindObjectOfType<UserData>().AdsRemoved = true;
				SendPurchaseEvent(template.PriceCurrencyCode, (int)template.PriceAmountMicros, "general", ShortId(template.SKU), _removeAdsSource, billingResult.Purchase.OriginalJson, billingResult.Purchase.Signature);
				break;
			case PremiumId:
				Debug.Log("WIZZO Purchase Data - " + template.Price.ToString() + " " + template.PriceCurrencyCode + " " + billingResult.Purchase.OrderId + " " + Wizzo.PURCHASETYPE.EXTRA_CONTENT + " " + template.SKU + " " + billingResult.Purchase.OriginalJson);
				_wizzoController.TrackPurchase(
					template.Price,
					template.PriceCurrencyCode,
					billingResult.Purchase.OrderId,
					Wizzo.PURCHASETYPE.EXTRA_CONTENT,
					template.SKU,
					billingResult.Purchase.Token);
				FindObjectOfType<UserData>().IsPremium = true;
				// Premium also adds 25 hints directly here, with no consume step.
				FindObjectOfType<UserData>().HintsAvailable += 25;
				SendPurchaseEvent(template.PriceCurrencyCode, (int)template.PriceAmountMicros, "general", ShortId(template.SKU), _premiumSource, billingResult.Purchase.OriginalJson, billingResult.Purchase.Signature);
				break;
			case Hints0Id:
			case Hints1Id:
			case Hints2Id:
			case Hints3Id:
				Debug.Log("WIZZO Purchase Data - " + template.Price.ToString() + " " + template.PriceCurrencyCode + " " + billingResult.Purchase.OrderId + " " + Wizzo.PURCHASETYPE.ITEM_BUNDLES + " " + template.SKU + " " + billingResult.Purchase.OriginalJson);
				_wizzoController.TrackPurchase(
					template.Price,
					template.PriceCurrencyCode,
					billingResult.Purchase.OrderId,
					Wizzo.PURCHASETYPE.ITEM_BUNDLES,
					template.SKU,
					billingResult.Purchase.Token);
				// No hints are added here. Consuming the pack raises OnProductConsumed, which adds
				// them. The cart type for packs is fixed to "buyHintPopup".
				AndroidInAppPurchaseManager.Client.Consume(template.SKU);
				SendPurchaseEvent(template.PriceCurrencyCode, (int)template.PriceAmountMicros, "hint", ShortId(template.SKU), "buyHintPopup", billingResult.Purchase.OriginalJson, billingResult.Purchase.Signature);
				break;
		}
	}

	private string ShortId(string id)
	{
		// Keeps the text after the last dot, e.g. "com.brirelia.roofbot.hintpack1" becomes
		// "hintpack1". With no dot the whole id is kept.
		return id.Substring(id.LastIndexOf(".", StringComparison.Ordinal) + 1);
	}

	private void SendPurchaseEvent(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
	{
		// PriceAmountMicros counts millionths of the currency unit, so dividing by 10000 gives
		// hundredths: a price of 1.99 is 1,990,000 micros, which becomes 199. Integer division
		// drops any remainder.
		_analyticsController.PurchaseSuccessEvent(currency, amount / 10000, itemType, itemId, cartType, receipt, signature);
	}

	public void BuyTestProduct()
	{
		AndroidInAppPurchaseManager.Client.Purchase(ANDROID_TEST_ID);
	}

	public void BuyRemoveAdsProduct(bool isIntro)
	{
		_removeAdsSource = isIntro ? "intro" : "popup";
		InternalBuyProduct(RemoveAdsId);
	}

	public void BuyPremium(bool isIntro)
	{
		_premiumSource = isIntro ? "intro" : "map";
		InternalBuyProduct(PremiumId);
	}

	private void InternalBuyProduct(string id)
	{
		AndroidInAppPurchaseManager.Client.Purchase(id);
	}

	/// <summary>
	/// Runs the product retrieval again, and OnRetrieveProductsFinised then re-applies at most one
	/// owned product, as on startup.
	/// </summary>
	public void RestorePurchases()
	{
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
		AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
	}

	public void BuyHintsProduct(int id)
	{
		// Maps pack index 0 to 3 to its product id. Any other index leaves string.Empty, which is
		// still passed on to the purchase call.
		string hintProductId = string.Empty;
		switch (id)
		{
			case 0:
				hintProductId = Hints0Id;
				break;
			case 1:
				hintProductId = Hints1Id;
				break;
			case 2:
				hintProductId = Hints2Id;
				break;
			case 3:
				hintProductId = Hints3Id;
				break;
		}

		InternalBuyProduct(hintProductId);
	}

	public string GetProductCurrencyCode(string productIdentifier)
	{
		// Reads the details held in the billing client's inventory. IsInited is set only after
		// RetrieveProducDetails reports success.
		var template = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(productIdentifier);
		return template.PriceCurrencyCode;
	}

	public float GetProductPrice(string productIdentifier)
	{
		var template = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(productIdentifier);
		return template.Price;
	}

	/// <summary>
	/// Overwrites the four pack sizes from the keys amountInHint1 to amountInHint4, which map to
	/// Hints0Id to Hints3Id. A missing key or a non-numeric value throws, and the catch restores
	/// all four defaults, including entries already overwritten. For example, if amountInHint3 is
	/// missing, the first two new values go back to 2 and 8.
	/// </summary>
	public void UpdatePlayFabData(Dictionary<string, string> data)
	{
		try
		{
			HintsIdToCountDictionary[Hints0Id] = Convert.ToInt32(data["amountInHint1"]);
			HintsIdToCountDictionary[Hints1Id] = Convert.ToInt32(data["amountInHint2"]);
			HintsIdToCountDictionary[Hints2Id] = Convert.ToInt32(data["amountInHint3"]);
			HintsIdToCountDictionary[Hints3Id] = Convert.ToInt32(data["amountInHint4"]);
		}
		catch (Exception)
		{
			SetDefauldValues();
		}
	}

	/// <summary>
	/// Called from Awake and as the fallback in UpdatePlayFabData.
	/// </summary>
	private void SetDefauldValues()
	{
		HintsIdToCountDictionary[Hints0Id] = 2;
		HintsIdToCountDictionary[Hints1Id] = 8;
		HintsIdToCountDictionary[Hints2Id] = 18;
		HintsIdToCountDictionary[Hints3Id] = 120;
	}
}
}
