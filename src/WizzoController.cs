/*
 * Persistent component that owns one Wizzo instance created in Awake, forwards pause, resume and
 * quit to it, and exposes its tracking calls. Quit is reported as a pause.
 */
using UnityEngine;

public class WizzoController : MonoBehaviour
{
	private Wizzo _wizzo;

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
		_wizzo = new Wizzo(true);
	}

	private void OnApplicationPause(bool pauseState)
	{
		// A false pauseState means the app is returning to the foreground, so the session resumes.
		if (!pauseState)
		{
			_wizzo.OnResume();
		}
		else
		{
			Debug.Log("Wizzo OnPause");
			_wizzo.OnPause();
		}
	}

	private void OnApplicationQuit()
	{
		Debug.Log("Wizzo OnQuit");
		_wizzo.OnPause();
	}

	public void TrackAction(Wizzo.ACTION action)
	{
		_wizzo.TrackAction(action);
	}

	public void TrackPurchase(double dRevenue, string sCurrencyCode, string sReceiptID, Wizzo.PURCHASETYPE purchaseType, string sProductID = null, string sReceiptData = null)
	{
		_wizzo.TrackPurchase(dRevenue, sCurrencyCode, sReceiptID, purchaseType, sProductID, sReceiptData);
	}
}
