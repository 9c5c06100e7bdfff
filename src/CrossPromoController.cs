/*
 * Shows a cross-promotion button that slides and fades in after a two-second delay, unless
 * UserData says the promo was already clicked. Clicking it logs an analytics event and asks the
 * PopupManager for the promo popup. While enabled, the object listens for the PopupManager's
 * CrossPromoListener and deactivates itself when that event fires.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CrossPromoController : MonoBehaviour
{
    private PopupManager _popupManager;
    private Assets.Scripts.Utils.AnalyticsController _analyticsController;
    public RectTransform buttonTransform;
    public Image promoImage;
    public Image promoOverlayImage;
    
    public CrossPromoController()
    {
    }
	
    private void Awake()
    {
        _popupManager = FindObjectOfType<PopupManager>();
        _analyticsController = FindObjectOfType<Assets.Scripts.Utils.AnalyticsController>();
        if (FindObjectOfType<Assets.Scripts.UserData>().IsPromoClicked)
        {
            // Deactivating in Awake keeps Start, and so its tweens, from running.
            gameObject.SetActive(false);
            return;
        }
    }

    void Start() {
        float time = 1f;
        // The button slides to y 0 over 1 s with OutCubic easing, and both images fade over 1.2 s;
        // all three start after 2 s.
        buttonTransform.DOAnchorPosY(0, time, false).SetEase(Ease.OutCubic).SetDelay(time * 2);
        promoImage.DOFade(1, time * 1.2f).SetDelay(time * 2);
        promoOverlayImage.DOFade(0, time * 1.2f).SetDelay(time * 2);
    }
    
    private void OnEnable()
    {
        // Relies on Awake having found the PopupManager already; OnDisable removes the same
        // handler again.
        _popupManager.CrossPromoListener += RemoveCrossPromoSticker;
    }
    
    private void OnDisable()
    {
        _popupManager.CrossPromoListener -= RemoveCrossPromoSticker;
    }
    
    public void ShowCrossPromoPopup()
    {
        _analyticsController.SendCrossPromoClickedEvent();
        _popupManager.ShowCrossPromo();
    }

    public void RemoveCrossPromoSticker()
    {
        gameObject.SetActive(false);
    }
}
