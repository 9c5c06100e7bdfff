/*
 * Drives GameScene through Play.AtLevel and Play.Do, then checks what the player would see. It
 * reads the scene's controllers, the UserData that AtLevel returns, GameAnalytics.Events and
 * private fields read by reflection. Every AtLevel starts a fresh run, so the tests share nothing
 * but the helpers. Segment and Trail rebuild a hint's expected points from the tiles' solution
 * links, for comparison with the board's private arrays. Each test ends by checking that
 * Host.Errors is empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Game;
using Assets.Scripts.Game.VO;
using Assets.Scripts.Utils;
using GameAnalyticsSDK;
using Player;
using Scripts.Game;
using UnityEngine;
using Xunit;

// The level's helps and what comes between levels, played through the console: undo, hints and
// the bonus hints, the glows, the level-complete, rate and share screens, the offers and the
// new-mechanics popups.
public class LevelHelpTests
{
    /// <summary>
    /// Looks the controller up on every access, so after a later AtLevel it finds the one in the
    /// world at that moment rather than one from an earlier load.
    /// </summary>
    private static GameController Game
    {
        get { return Play.Find<GameController>(); }
    }

    private static string At()
    {
        var at = Play.Find<PlayerController>().GetBoardCoordinates();
        // Joins the coordinates into one string such as "0,2", so a position is checked with a
        // single Assert.Equal.
        return at.X + "," + at.Y;
    }

    // A [SerializeField] or private field of the game's, as it stands.
    private static T Field<T>(object target, string name)
    {
        // GetField with Instance | NonPublic finds only fields declared on the runtime type
        // itself. A wrong name leaves the FieldInfo null and throws NullReferenceException, and a
        // wrong T throws InvalidCastException.
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    private static bool Glows(GlowController glow)
    {
        // Uses activeSelf of the glow object alone, so a glow under a hidden parent still counts
        // as glowing.
        return glow.Glow.gameObject.activeSelf;
    }

    [Fact]
    public void UndoGoesBackOncePerForwardMoveFromLevel3AndNotAfterABallFellIntoAHole()
    {
        Play.AtLevel(2);
        Play.Do("right");
        // At index 2 a move does not enable undo.
        Assert.False(Game.UndoButton.interactable);

        // Level 3: right, through the teleport pair, right.
        Play.AtLevel(3);
        // The undo takes back the last right and leaves the player at "0,2". The button then stays
        // disabled until another forward move.
        Play.Do("right", "right", "right", "click UndoButton");
        Assert.Equal("0,2", At());
        Assert.False(Game.UndoButton.interactable);
        Play.Do("right");
        Assert.True(Game.UndoButton.interactable);

        // Level 5: an undo on the solution path steps back along it.
        Play.AtLevel(4);
        Play.Do("right", "right", "click UndoButton");
        Assert.Equal("1,0", At());
        // Two moves and one undo leave StepNumber at 1, still on the solution path.
        Assert.Equal(1, Play.Find<BoardController>().StepNumber);
        Assert.True(Play.Find<BoardController>().IsOriginalPath());

        // Level 6: the first push drops the red ball into its hole.
        Play.AtLevel(6);
        // SubmitButton closes the new-mechanics popup that AtLevel(6) opens. Without it the swipe
        // would be held.
        Play.Do("click SubmitButton", "right");
        Assert.Equal("1,0", At());
        // Once the ball has gone into its hole, undo stays disabled.
        Assert.False(Game.UndoButton.interactable);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LeavingTheSolutionTheFirstTimeFreezesSwipesUntilUndo()
    {
        var userData = Play.AtLevel(5);
        Play.Do("right");
        Assert.True(userData.IsUndoIndroduce);
        // The first move off the solution marks the undo lesson as given and shows the blocker and
        // the undo glow together.
        Assert.True(Field<UnityEngine.UI.Image>(Game, "_undoBlocker").gameObject.activeSelf);
        Assert.True(Glows(Game.UndoGlowController));

        // Frozen: no walk into the open red hole.
        Play.Do("right");
        Assert.Equal("1,1", At());
        // Only undo lifts the freeze. Afterwards the blocker and glow are gone and an ordinary
        // swipe moves again.
        Play.Do("click UndoButton");
        Assert.Equal("0,1", At());
        Assert.False(Field<UnityEngine.UI.Image>(Game, "_undoBlocker").gameObject.activeSelf);
        Assert.False(Glows(Game.UndoGlowController));
        Play.Do("up");
        Assert.Equal("0,2", At());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HintIsCountedAndItsTrailFollowsTheSolutionSegmentBySegment()
    {
        // Level 5: blue picker into the blue hole, then red picker into the red hole.
        var userData = Play.AtLevel(5);
        // Two hints, so both hint clicks in this test are paid for.
        userData.HintsAvailable = 2;
        var board = Play.Find<BoardController>();
        var start = board.GetCurrentTile();
        Play.Do("click HintButton");
        Assert.Equal(1, userData.HintsAvailable);
        // The hint button stays disabled while the trail is shown.
        Assert.False(Game.HintButton.interactable);
        Assert.Contains("hintUsed:normal:level5pack0", GameAnalytics.Events);
        var first = Segment(start, 1);
        // Expected points are the start tile followed by every tile of segment 1, flattened to y =
        // 0.
        Assert.Equal(Trail(start, first), Field<Vector3[]>(board, "_hintTilesPositions"));

        // Walking it, the trail starts again from the player.
        Play.Do("up");
        // After one step the trail begins at first[0], the tile the player now stands on, and
        // covers the rest of the segment.
        Assert.Equal(Trail(first[0], first.Skip(1)), Field<Vector3[]>(board, "_hintTilesPositions"));

        // The blue hole filled, the next hint shows the next segment.
        Play.Do("up", "right", "click HintButton");
        Assert.Equal(0, userData.HintsAvailable);
        // After up, right the player stands on first[2]. The second hint starts there and covers
        // segment 2, spending the last hint.
        Assert.Equal(Trail(first[2], Segment(start, 2)), Field<Vector3[]>(board, "_hintTilesPositions"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AHintOnALevelWithNoHolesShowsTheWholeWayToTheExit()
    {
        // Level 4: no holes, so every puzzle is solved; the way ends on the exit under its own
        // SolutionId.
        var userData = Play.AtLevel(3);
        userData.HintsAvailable = 1;
        var board = Play.Find<BoardController>();
        var start = board.GetCurrentTile();
        var way = Segment(start, 1);
        // Gives the link after the way's last tile SolutionId 1. SetCorrectPathIds then runs again
        // so the board takes in the change before the hint is asked for.
        way.Last().NextSolutionTileVOList[0].SolutionId = 1;
        board.SetCorrectPathIds();

        // Split at the teleport it jumps to.
        Play.Do("click HintButton");
        Assert.Equal(0, userData.HintsAvailable);
        // The first array stops at the teleport: the start plus the way's first two tiles.
        Assert.Equal(Trail(start, way.Take(2)), Field<Vector3[]>(board, "_hintTilesPositions"));
        // The second array starts at way[2] and runs on from way[3].
        Assert.Equal(Trail(way[2], way.Skip(3)), Field<Vector3[]>(board, "_hintTilesPositionsAfterTeleport"));
        Assert.Empty(Host.Errors);
    }

    // The tiles of solution segment n (SolutionId), along the chain from the start tile.
    private static List<TileVO> Segment(TileVO start, int n)
    {
        // Maps every tile under the board by Id. ToDictionary throws on a duplicate Id, and the
        // lookups below throw if a link names an Id not present.
        var tiles = start.Obj.transform.parent.GetComponentsInChildren<TileController>()
            .Select(t => t.GetModel()).ToDictionary(t => t.Id);
        var segment = new List<TileVO>();
        // Follows the first link from each tile and stops at the first SolutionId above n. Example
        // with ids 1,1,2,2,3 and n = 2: the first two tiles are skipped, the next two are kept,
        // and the loop ends at 3.
        for (var next = start.NextSolutionTileVOList[0]; next.SolutionId <= n;
             next = tiles[next.SolutionTileId].NextSolutionTileVOList[0])
        {
            if (next.SolutionId == n) segment.Add(tiles[next.SolutionTileId]);
        }
        return segment;
    }

    // A hint trail's points: from the player's tile over the tiles ahead, on the ground.
    private static Vector3[] Trail(TileVO from, IEnumerable<TileVO> ahead)
    {
        // The player's tile comes first, and only x and z of each tile's position are kept.
        return new[] { from }.Concat(ahead)
            .Select(t => new Vector3(t.Obj.transform.position.x, 0, t.Obj.transform.position.z)).ToArray();
    }

    [Fact]
    public void WithNoHintsLeftAVideoGivesOneAndTheNotifyPopupComesOnce()
    {
        var userData = Play.AtLevel(3);
        Play.Do("click HintButton");
        // Here the hint click opens the hint popup and hides the buttons panel.
        Assert.True(Game._hintPopup.gameObject.activeSelf);
        Assert.False(Game.ButtonsPanel.activeSelf);
        // A pack button asks the store for its pack.
        string asked = null;
        // Records the SKU the store reports for the purchase the pack button starts.
        AndroidInAppPurchaseManager.ActionProductPurchased += result => asked = result.Purchase.SKU;
        Play.Do("click PackButton2");
        Assert.Equal(StoreController.Hints2Id, asked);

        // A watched video gives one hint, closes the hint popup and opens the notify popup.
        Play.Do("click WatchButton");
        Assert.Equal(1, userData.HintsAvailable);
        Assert.False(Game._hintPopup.gameObject.activeSelf);
        Assert.True(Game._notifyPopup.gameObject.activeSelf);
        Play.Do("click CloseButton");
        // Closing the notify popup records that it was shown and leaves notifications off.
        Assert.True(userData.IsNotifyPopupShown);
        Assert.False(userData.IsNotifyEnabled);

        // The next video after a restart: no notify popup again.
        Play.Do("click HintButton", "right", "click RestartButton", "click HintButton", "click WatchButton");
        Assert.Equal(1, userData.HintsAvailable);
        // The second video brings no notify popup, since it was already shown.
        Assert.False(Game._notifyPopup.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Level2GoesStraightOnToTheBonusHintsAtLevel3()
    {
        var userData = Play.AtLevel(2);
        // Solving this level selects the next one at once, with no level-end scene and the
        // use-hint popup open.
        Play.Do("right", "up", "up", "left", "left");
        Assert.Equal(3, userData.SelectedLevel);
        Assert.False(Game._levelEndScene.gameObject.activeSelf);
        Assert.True(Game._useHintPopup.gameObject.activeSelf);

        Play.Do("click UseButton");
        Assert.True(userData.GotBonusHint);
        // UseButton grants the bonus, setting the count to InitialHintsCount.
        Assert.Equal(userData.InitialHintsCount, userData.HintsAvailable);
        Assert.True(Glows(Game.HintGlowController));
        // Swipes wait for the first hint.
        Play.Do("right");
        // Until a hint is used, swipes leave the player at "0,0".
        Assert.Equal("0,0", At());
        Play.Do("click HintButton", "right");
        Assert.Equal(userData.InitialHintsCount - 1, userData.HintsAvailable);
        Assert.False(Glows(Game.HintGlowController));
        Assert.Equal("1,0", At());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RestartGlowsWhenStuckAndTheHintGlowsAtTheThirdRestart()
    {
        Play.AtLevel(0);
        // These four moves leave the player stuck, which lights the restart glow.
        Play.Do("up", "right", "up", "left");
        Assert.True(Glows(Game.RestartGlowController));
        Play.Do("click RestartButton");
        Assert.False(Glows(Game.RestartGlowController));

        var userData = Play.AtLevel(3);
        userData.HintsAvailable = 1;
        // Two restarts with a hint available do not light the hint glow. The third does.
        Play.Do("right", "click RestartButton", "right", "click RestartButton");
        Assert.False(Glows(Game.HintGlowController));
        Play.Do("right", "click RestartButton");
        Assert.True(Glows(Game.HintGlowController));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RatingAtLevel10ThenTheShareScreenSharesAndGoesOn()
    {
        var userData = Play.AtLevel(9);
        // Winning index 9 opens the rate popup and marks it shown.
        Play.Do("up", "up", "right", "right", "right", "right", "up");
        Assert.True(Game._ratePopup.gameObject.activeSelf);
        Assert.True(userData.IsRateShown10);

        Play.Do("click RateButton");
        Assert.True(userData.IsRated);
        Assert.True(Game._levelEndScene.gameObject.activeSelf);
        // RateButton leads to the level-end scene, which carries a picture texture for sharing.
        Assert.NotNull(Game._levelEndScene.Picture.texture);

        Play.Do("click ShareButton");
        Assert.Contains("share:10pack0", GameAnalytics.Events);
        Play.Do("click NextButton");
        Assert.False(Game._levelEndScene.gameObject.activeSelf);
        Assert.Equal(10, userData.SelectedLevel);
        Play.Do("right");
        Assert.Equal("1,0", At());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void OffersComeAfterTheTenthClosedAdForDeprecatedPlayersAndTheTenthFailure()
    {
        var userData = Play.AtLevel(4);
        userData.IsDeprecated = true;
        // Stores 9 so the ad closed after this win is the tenth.
        PlayerPrefs.SetInt("InterstitialsClosed", 9);
        Play.Do("right", "right", "up", "up", "left", "left", "click NextButton");
        Assert.True(Game._removeAdsPopup.gameObject.activeSelf);
        Play.Do("click RemoveAdsButton");
        Assert.False(Game._removeAdsPopup.gameObject.activeSelf);
        // Clicking RemoveAdsButton closes the offer but does not set AdsRemoved by itself.
        Assert.False(userData.AdsRemoved);
        Play.Do("up");
        Assert.Equal("0,2", At());

        // The level scene of an earlier visit adds no second offer.
        Play.AtLevel(3);
        // Reopens index 4 through the map. The remove-ads offer does not come again.
        Play.Do("click MapButton", "tap 4");
        // Stores 9 so the restart below counts as the tenth failure and shows the cross-promo
        // popup.
        PlayerPrefs.SetInt("LevelFailures", 9);
        Play.Do("right", "click RestartButton");
        Assert.True(Play.Find<PopupManager>().CrossPromoPopup.activeSelf);
        Play.Do("click CloseCrossPromoButton");
        // Closing it leaves no popup open.
        Assert.False(Play.Find<PopupManager>().IsPopupShown());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void NewMechanicsPopupsHoldSwipesUntilClosed()
    {
        Play.AtLevel(6);
        Assert.True(Field<SimplePopup>(Game, "_newMechanics1Popup").gameObject.activeSelf);

        Play.AtLevel(7);
        // Index 7 shows the second new-mechanics popup, not the first.
        Assert.False(Field<SimplePopup>(Game, "_newMechanics1Popup").gameObject.activeSelf);
        Assert.True(Field<SimplePopup>(Game, "_newMechanics2Popup").gameObject.activeSelf);
        Play.Do("up");
        // While the popup is open the swipe is held.
        Assert.Equal("0,0", At());
        Play.Do("click SubmitButton", "up");
        Assert.Equal("0,1", At());
        Assert.Empty(Host.Errors);
    }
}
