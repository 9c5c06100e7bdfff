using Assets.Scripts;
using Assets.Scripts.Game;
using GameAnalyticsSDK;
using Player;
using Scripts.Game;
using UnityEngine;
using Xunit;

// Main levels played with the console's swipes: the tile kinds at work, the win and the next
// level, the fall into an open hole and the restart, refused moves, the back key.
public class LevelPlayTests
{
    // The tile at board coordinate (x, y) of the level shown.
    private static TileController Tile(int x, int y)
    {
        var board = Play.Find<BoardController>().GetCurrentTile().Obj.transform.parent;
        foreach (var tile in board.GetComponentsInChildren<TileController>())
        {
            if (tile.GetModel().X == x && tile.GetModel().Y == y) return tile;
        }
        return null;
    }

    private static string At()
    {
        var at = Play.Find<PlayerController>().GetBoardCoordinates();
        return at.X + "," + at.Y;
    }

    // Swipes given one after another while the player still walks, then frames until idle.
    private static void Queue(params string[] swipes)
    {
        foreach (var swipe in swipes) Program.Do(new[] { swipe });
        Program.RunUntilIdle();
    }

    private static void AssertWonAndNext(UserData userData, int next)
    {
        // The exit has lifted before the level-complete screen comes; Next builds the next board.
        Assert.Equal(5f, Play.Find<ExitTileController>().transform.localPosition.y);
        Play.Do("click NextButton");
        Assert.Equal(next, userData.SelectedLevel);
        Assert.Equal(TileController.TYPE_START, Play.Find<BoardController>().GetCurrentTile().Type);
    }

    [Fact]
    public void MainLevelsAreWonThroughEveryTileKind()
    {
        var userData = Play.AtLevel(8);
        var player = Play.Find<PlayerController>();

        // Level 9: tiles sink behind the player; the multi tile only at its second leave; the
        // yellow picker goes into the yellow hole.
        Play.Do("up", "left");
        Assert.False(Tile(1, 0).IsActive());
        Assert.True(Tile(1, 1).IsActive());
        Assert.Equal(TileController.TYPE_YELLOW, player.GetColor());
        Play.Do("right", "right");
        Assert.False(Tile(1, 1).IsActive());
        Assert.False(Tile(2, 1).GetModel().IsColorHole);
        Assert.False(player.HasColorPicker());
        Queue("up", "left", "left", "up");
        AssertWonAndNext(userData, 9);

        // Level 10: the teleport jumps to its pair; the whole way given at once.
        Play.Do("up", "up", "right", "right");
        Assert.Equal("2,0", At());
        Queue("right", "right", "up");
        Play.Do("click LaterButton");
        AssertWonAndNext(userData, 10);

        // Level 11: the ball is pushed into its hole; the last left slides on to the exit.
        Play.Do("right");
        Assert.Null(Tile(1, 0).GetColorBall());
        Assert.False(Tile(3, 0).GetModel().IsColorHole);
        Queue("right", "right", "up", "up", "left", "left");
        AssertWonAndNext(userData, 11);

        // Level 12: the invisible tiles stay down until the bridge raises them.
        Play.Do("right");
        Assert.False(Tile(1, 2).IsActive());
        Assert.True(Tile(1, 2).transform.position.y < 0);
        Play.Do("right");
        Assert.True(Tile(1, 2).IsActive() && Tile(2, 2).IsActive());
        Queue("right", "up", "left", "left", "left");
        AssertWonAndNext(userData, 12);
        Assert.Equal(12, userData.LastLevel);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FallingIntoAnOpenHoleRestartsTheLevelAndRefusedMovesKeepThePlayer()
    {
        // Level 6; the undo lesson is behind, so leaving the solution path keeps the swipes.
        var userData = Play.AtLevel(5);
        userData.IsUndoIndroduce = true;
        var player = Play.Find<PlayerController>();

        // The exit refuses while holes are open; the sunk start tile and no tile refuse too.
        Play.Do("right", "down", "left", "up");
        Assert.Equal("1,1", At());
        Assert.False(Play.Find<BoardController>().IsPuzzleSolved);

        // Into the open red hole: the fall, then the board rebuilt and the player on the start.
        Play.Do("right");
        Assert.Contains("Fail:Level5pack0", GameAnalytics.Events);
        Assert.Equal("0,1", At());
        Assert.Equal(Vector3.one, player.transform.localScale);
        Assert.True(Tile(0, 1).IsActive() && Tile(1, 1).IsActive());

        // The restart button: the blue picker taken goes back to its tile; off the board refuses.
        Play.Do("up", "click RestartButton", "left");
        Assert.Equal("0,1", At());
        Assert.False(player.HasColorPicker());
        Assert.NotNull(Tile(0, 2).GetColorPicker());
        Assert.True(Tile(0, 2).IsActive());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheBackKeyInALevelGoesToTheMap()
    {
        var userData = Play.AtLevel(4);
        Play.Do("right", "back");

        Assert.Equal("MapScene", Host.ActiveScene);
        Assert.Equal(4, userData.SelectedLevel);
        Assert.Empty(Host.Errors);
    }
}
