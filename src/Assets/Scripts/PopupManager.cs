using System.Collections;
using System.Collections.Generic;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the popups shown over the scenes as a stack, the loading overlay and its own popups
/// (premium, cross promotion, Christmas pack). It lives on the persistent canvas, so the overlay
/// stays up across scene loads.
/// </summary>
public class PopupManager : MonoBehaviour
{
    private const string CrossPromoUrl = "https://play.google.com/store/apps/details?id=com.example.crosspromo";

    public delegate void PopupAction();

    public event PopupAction BuyPremiumListener;
    public event PopupAction CrossPromoListener;
    public event PopupAction ChristmasPackListener;

    public GameObject LoadingScene;
    public Text LoadingTitle;

    public GameObject PremiumPopup;
    public Button BuyPremiumButton;
    public Button ClosePremiumButton;

    public GameObject CrossPromoPopup;
    public Button CrossPromoButton;
    public Button CloseCrossPromoButton;

    public GameObject ChristmasPopup;
    public Button ChristmasPackButton;

    private readonly List<GameObject> _popups = new List<GameObject>();

    private void Awake()
    {
        DontDestroyOnLoad(this);
        BuyPremiumButton.onClick.AddListener(BuyPremiumButtonListener);
        ClosePremiumButton.onClick.AddListener(RemoveCurrentPopup);
        CrossPromoButton.onClick.AddListener(CrossPromoButtonListener);
        CloseCrossPromoButton.onClick.AddListener(RemoveCurrentPopup);
        ChristmasPackButton.onClick.AddListener(ChristmasPackButtonListener);
    }

    public void ShowPopup(GameObject popup)
    {
        _popups.Add(popup);
        popup.SetActive(true);
    }

    public void RemoveCurrentPopup()
    {
        if (!IsPopupShown())
        {
            return;
        }

        GameObject popup = _popups[_popups.Count - 1];
        _popups.RemoveAt(_popups.Count - 1);
        popup.SetActive(false);
    }

    /// <summary>
    /// A scene's popup that went with its scene no longer counts.
    /// </summary>
    public bool IsPopupShown()
    {
        _popups.RemoveAll(popup => popup == null);
        return _popups.Count > 0;
    }

    public void ShowLoadingScene(string title)
    {
        LoadingTitle.text = title;
        LoadingScene.SetActive(true);
    }

    public void ShowLoadingScene(string title, float delay)
    {
        StartCoroutine(ShowLoadingSceneAfter(title, delay));
    }

    private IEnumerator ShowLoadingSceneAfter(string title, float delay)
    {
        yield return new WaitForSeconds(delay);
        ShowLoadingScene(title);
    }

    /// <summary>
    /// Also drops a delayed show that has not come yet.
    /// </summary>
    public void StopLoadingScene()
    {
        StopAllCoroutines();
        LoadingScene.SetActive(false);
    }

    /// <summary>
    /// Callers subscribe to BuyPremiumListener each time they show the popup, so earlier
    /// subscribers are dropped here.
    /// </summary>
    public void ShowPremiumPopup()
    {
        BuyPremiumListener = null;
        ShowPopup(PremiumPopup);
    }

    private void BuyPremiumButtonListener()
    {
        if (BuyPremiumListener != null)
        {
            BuyPremiumListener();
        }
    }

    public void ShowCrossPromo()
    {
        ShowPopup(CrossPromoPopup);
    }

    /// <summary>
    /// Opens the promoted game's store page; the promotion is then not offered again.
    /// </summary>
    private void CrossPromoButtonListener()
    {
        Application.OpenURL(CrossPromoUrl);
        FindObjectOfType<UserData>().IsPromoClicked = true;
        RemoveCurrentPopup();
        if (CrossPromoListener != null)
        {
            CrossPromoListener();
        }
    }

    public void ShowChristmasPopup()
    {
        ChristmasPackListener = null;
        ShowPopup(ChristmasPopup);
    }

    private void ChristmasPackButtonListener()
    {
        RemoveCurrentPopup();
        if (ChristmasPackListener != null)
        {
            ChristmasPackListener();
        }
    }
}
