using System;
using Assets.Scripts;
using Assets.Scripts.Game;
using Assets.Scripts.UIControllers;
using Assets.Scripts.Utils;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreensTests
{
    public ScreensTests()
    {
        Play.Fresh();
    }

    // Built inactive, wired, then shown, as a scene's hidden popup is.
    private static T Popup<T>(Action<T> wire) where T : MonoBehaviour
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        var popup = go.AddComponent<T>();
        wire(popup);
        go.SetActive(true);
        return popup;
    }

    private static Button Btn()
    {
        return new GameObject("button").AddComponent<Button>();
    }

    [Fact]
    public void PopupButtonsRaiseTheirEventsUntilHidden()
    {
        var log = "";
        var simple = Popup<SimplePopup>(p => p.SubmitButton = Btn());
        simple.SubmitListener += () => log += "submit ";
        var end = Popup<LevelCompleteSceneController>(p => { p.NextButton = Btn(); p.ShareButton = Btn(); });
        end.NextListener += () => log += "next ";
        end.ShareListener += () => log += "share ";
        var notify = Popup<NotifyPopupController>(p => { p.CloseButton = Btn(); p.NotifyButton = Btn(); });
        notify.CloseListener += () => log += "close ";
        notify.NotifyListener += () => log += "notify ";
        var stuck = Popup<UseHintsPopupController>(p => { p.UseButton = Btn(); p.CloseButton = Btn(); });
        stuck.UseListener += () => log += "use ";
        stuck.CloseListener += () => log += "close ";
        var ads = Popup<RemoveAdsPopupController>(p => { p.RemoveAdsButton = Btn(); p.CloseButton = Btn(); });
        ads.RemoveAdsListener += () => log += "removeads ";
        ads.CloseListener += () => log += "close ";
        var rate = Popup<RatePopupController>(p => { p.RateButton = Btn(); p.LaterButton = Btn(); });
        rate.RateListener += () => log += "rate ";
        rate.LaterListener += () => log += "later ";
        var free = Popup<FreeHintsPopupController>(p => p.UseButton = Btn());
        free.UseListener += () => log += "free ";

        Button[] buttons =
        {
            simple.SubmitButton, end.NextButton, end.ShareButton, notify.CloseButton, notify.NotifyButton,
            stuck.UseButton, stuck.CloseButton, ads.RemoveAdsButton, ads.CloseButton, rate.RateButton,
            rate.LaterButton, free.UseButton
        };
        foreach (var b in buttons) b.onClick.Invoke();
        Assert.Equal("submit next share close notify use close removeads close rate later free ", log);

        // Callers subscribe at every showing, so a hidden popup drops its subscribers.
        end.gameObject.SetActive(false);
        end.gameObject.SetActive(true);
        log = "";
        end.NextListener += () => log += "once";
        end.NextButton.onClick.Invoke();
        Assert.Equal("once", log);
    }

    [Fact]
    public void HintPopupOffersVideoWhenAvailableAndBuysPacks()
    {
        new GameObject("managers").AddComponent<UserData>();
        var managers = new GameObject("sdk");
        managers.AddComponent<StoreController>();
        managers.AddComponent<AnalyticsController>();
        managers.AddComponent<HeyzapController>();
        GameAnalytics.Events.Clear();
        var popup = Popup<HintPopupController>(p =>
        {
            p.CloseButton = Btn();
            p.WatchButton = Btn();
            p.WatchButton.interactable = false;
            p.PackButtons = new[] { Btn(), Btn(), Btn(), Btn() };
        });
        Assert.True(popup.WatchButton.interactable);
        var watched = false;
        popup.WatchListener += () => watched = true;
        popup.WatchButton.onClick.Invoke();
        Assert.True(watched);

        string bought = null;
        AndroidInAppPurchaseManager.ActionProductPurchased += r => bought = r.Purchase.SKU;
        popup.PackButtons[2].onClick.Invoke();
        Assert.Equal(StoreController.Hints2Id, bought);
        popup.gameObject.SetActive(false);
        Assert.Equal(new[] { "hintPopup:opened", "hintPopup:pack2", "hintPopup:closed" }, GameAnalytics.Events);
    }

    [Fact]
    public void BulbFliesToHintButtonThenCallsBack()
    {
        var popup = Popup<FreeHintsPopupController>(p =>
        {
            p.UseButton = Btn();
            var bulb = new GameObject("bulb");
            bulb.AddComponent<RectTransform>();
            p.BulbImage = bulb.AddComponent<Image>();
        });
        popup.BulbImage.transform.SetParent(popup.transform);
        var panel = new GameObject("panel").AddComponent<RectTransform>();
        var arrived = false;

        popup.gameObject.SetActive(false);
        popup.TweenBulb(() => arrived = true, new Vector2(120, -40), panel);
        Host.Frame();
        Assert.False(arrived);
        Host.Run(1f);

        Assert.True(arrived);
        Assert.Same(panel, popup.BulbImage.transform.parent);
        var at = popup.BulbImage.GetComponent<RectTransform>().anchoredPosition;
        Assert.Equal(120f, at.x, 2);
        Assert.Equal(-40f, at.y, 2);
    }

    [Fact]
    public void GlowPulsesUntilStopped()
    {
        var glow = new GameObject("glow").AddComponent<GlowController>();
        glow.Glow = new GameObject("image").AddComponent<Image>();
        glow.Glow.gameObject.SetActive(false);

        glow.StartAnimation();
        Host.Run(0.25f);
        var alpha = glow.Glow.color.a;
        Host.Run(0.5f);
        Assert.True(glow.Glow.gameObject.activeSelf);
        Assert.InRange(alpha, 0.1f, 0.9f);
        Assert.NotEqual(alpha, glow.Glow.color.a);

        glow.StopAnimation();
        alpha = glow.Glow.color.a;
        Host.Run(0.3f);
        Assert.False(glow.Glow.gameObject.activeSelf);
        Assert.Equal(alpha, glow.Glow.color.a);
    }

    [Fact]
    public void TutorialShowsAskedDirectionHidesAndGoes()
    {
        var go = new GameObject("arrow");
        go.SetActive(false);
        ITutorial tutorial = go.AddComponent<TutorialController>();

        tutorial.Activate(SwipeDirection.Up);
        Assert.True(go.activeSelf);
        Assert.Equal(90f, go.transform.localEulerAngles.z, 1);
        tutorial.Stop();
        Assert.False(go.activeSelf);
        tutorial.Activate(SwipeDirection.Left);
        Assert.Equal(180f, go.transform.localEulerAngles.z, 1);

        tutorial.Destroy();
        Host.Frame();
        Assert.True(go == null);
    }
}
