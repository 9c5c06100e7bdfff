/*
 * Bridges to the Android Wappier and Wizzo Java SDKs through Unity's Java interop wrappers. The
 * constructor gets the Wappier singleton, starts its session with the current Unity activity, and
 * sets the Wizzo campaign. The Wappier object is kept for all later calls, while the using blocks
 * release the temporary Java references. The tracking, pause and resume methods forward their
 * calls to that kept object.
 */
using UnityEngine;

public class Wizzo
{
	public enum ACTION
	{
		LEVELCOMPLETE, HIGHSCORE, ACHIEVEMENT, LEADERBOARD
	};

	public enum PURCHASETYPE
	{
		CURRENCY, PREMIUM_CURRENCY, EXTRA_CONTENT, COSMETIC_ITEMS, UPGRADE_ITEMS, REMOVE_ADS, ITEM_BUNDLES
	};

	private AndroidJavaObject m_clsWappier;

	public Wizzo(bool bDebugMode)
	{
		using (AndroidJavaClass playerClass = new AndroidJavaClass("sdk.wappier.com.Wappier"))
		{
			m_clsWappier = playerClass.CallStatic<AndroidJavaObject>("getInstance");

			using (AndroidJavaClass unityInstanceClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject activity = unityInstanceClass.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					m_clsWappier.Call("startSession", activity);
				}
			}
		}

		using (AndroidJavaClass unityInstanceClass = new AndroidJavaClass("net.mbc.wizzosdk.Wizzo"))
		{
			using (AndroidJavaObject wizzo = unityInstanceClass.CallStatic<AndroidJavaObject>("getInstance"))
			{
				wizzo.Call("setCampaign", "wizzo");
			}
		}
	}

	public void TrackAction(ACTION action)
	{
		m_clsWappier.Call("trackAction", action.ToString());
	}

	public void TrackPurchase(double dRevenue, string sCurrencyCode, string sReceiptID, PURCHASETYPE purchaseType, string sProductID = null, string sReceiptData = null)
	{
		// The Java call takes the product id and receipt before the type, which is sent as
		// "PurchaseType." plus the enum name, for example "PurchaseType.REMOVE_ADS".
		m_clsWappier.Call("trackPurchase", dRevenue, sCurrencyCode, sReceiptID, sProductID, sReceiptData, "PurchaseType." + purchaseType);
	}

	public void OnPause()
	{
		m_clsWappier.Call("onPause");
	}

	public void OnResume()
	{
		m_clsWappier.Call("onResume");
	}
}
