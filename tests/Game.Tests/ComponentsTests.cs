using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Game;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The small components at work through the stand-ins.
public class ComponentsTests
{
    public ComponentsTests()
    {
        Play.Fresh();
    }

    /// <summary>
    /// SetParent keeps the world position, but localPosition is set straight after, so y is always
    /// measured from the parent.
    /// </summary>
    private static GameObject Block(Component parent, string name, float y)
    {
        var block = new GameObject(name);
        block.transform.SetParent(parent.transform);
        block.transform.localPosition = new Vector3(0, y, 0);
        return block;
    }

    [Fact]
    public void ExitTileSinksABlockPerSolvedPuzzleRestoresAndLiftsUp()
    {
        // Raised off the ground: the blocks sink by their own local steps.
        var exit = new GameObject("exit").AddComponent<ExitTileController>();
        exit.transform.position = new Vector3(0, 1, 0);
        exit.FirstBlock = Block(exit, "first", 0.3f);
        exit.SecondBlock = Block(exit, "second", 0.15f);
        exit.SetTotalPuzzles(4);
        Host.Frame();

        // With four puzzles spread over two blocks, each removal sinks a block by 0.075. The first
        // block goes from 0.3 to 0.225 and is hidden on the second removal. The second block goes
        // from 0.15 to 0.075 on the third and is hidden on the fourth.
        exit.RemoveBlock();
        Host.Run(0.6f);
        Assert.Equal(0.225f, exit.FirstBlock.transform.localPosition.y, 3);
        Assert.True(exit.FirstBlock.activeSelf);
        exit.RemoveBlock();
        Host.Run(0.6f);
        Assert.False(exit.FirstBlock.activeSelf);
        exit.RemoveBlock();
        Host.Run(0.6f);
        Assert.Equal(0.075f, exit.SecondBlock.transform.localPosition.y, 3);
        Assert.True(exit.SecondBlock.activeSelf);
        exit.RemoveBlock();
        Host.Run(0.6f);
        Assert.False(exit.SecondBlock.activeSelf);
        // After the fourth removal, with both blocks hidden, IsActive reports true.
        Assert.True(exit.IsActive());

        exit.RestoreTile();
        Host.Run(0.6f);
        Assert.True(exit.FirstBlock.activeSelf && exit.SecondBlock.activeSelf && !exit.IsActive());
        Assert.Equal(0.3f, exit.FirstBlock.transform.localPosition.y, 3);

        var lifted = false;
        exit.LiftUpListener += () => lifted = true;
        exit.LiftUp();
        // The listener must not fire within 2.4 s but must fire by 2.6 s, when the tile has risen
        // from y 1 to local y 5.
        Host.Run(2.4f);
        Assert.False(lifted);
        Host.Run(0.2f);
        Assert.True(lifted);
        Assert.Equal(5f, exit.transform.localPosition.y, 3);
    }

    [Fact]
    public void MapExitTileSinksByProgressAndHidesFilledBlocks()
    {
        var exit = new GameObject("map exit").AddComponent<MapExitTileController>();
        exit.FirstBlock = Block(exit, "first", 0);
        exit.SecondBlock = Block(exit, "second", 0);
        exit.SetTotalPuzzles(4);

        // No Host.Run is needed here, because RemoveMapExitTile places the blocks at once from the
        // current puzzle. Puzzle 1 of 4 sinks the first block to -0.075. Puzzle 3 hides the first
        // and sinks the second to -0.075. Puzzle 4 hides the second.
        exit.SetCurrentPuzzle(1);
        exit.RemoveMapExitTile();
        Assert.Equal(-0.075f, exit.FirstBlock.transform.localPosition.y, 3);
        Assert.True(exit.FirstBlock.activeSelf);
        exit.SetCurrentPuzzle(3);
        exit.RemoveMapExitTile();
        Assert.False(exit.FirstBlock.activeSelf);
        Assert.Equal(-0.075f, exit.SecondBlock.transform.localPosition.y, 3);
        exit.SetCurrentPuzzle(4);
        exit.RemoveMapExitTile();
        Assert.False(exit.SecondBlock.activeSelf);
    }

    [Fact]
    public void CameraCentresOnTheFarthestActivePairAndSizesByTheirSpread()
    {
        var control = new GameObject("camera rig").AddComponent<CameraControl>();
        control.CameraObject = control.gameObject.AddComponent<Camera>();
        control.Fog = new GameObject("fog").transform;
        var targets = new List<Transform>();
        foreach (var x in new[] { 0f, 8f, 2f, 100f })
        {
            targets.Add(new GameObject("target").transform);
            targets[targets.Count - 1].position = new Vector3(x, 1, 0);
        }
        targets[3].gameObject.SetActive(false);

        // The inactive target at x 100 is left out. Of x 0, 8 and 2, the farthest pair is 0 and 8,
        // so the centre is x 4 at their y of 1. That spread of 8 gives size 4.3 and fog y -0.8.
        Assert.Equal(new Vector3(4, 1, 0), control.GetAdjustedPosition(targets));
        Assert.Equal(4.3f, control.CameraObject.orthographicSize);
        Assert.Equal(-0.8f, control.Fog.localPosition.y);

        // Each band between 6 and 9 has its own size, on narrow and wide screens.
        control.SetCameraOrthographicSize(1f, 7);
        // With the same second argument of 7, a first argument of 1 gives size 3.8 and fog -0.3,
        // while 1.6 gives 3.6 and -0.1.
        Assert.Equal(3.8f, control.CameraObject.orthographicSize);
        Assert.Equal(-0.3f, control.Fog.localPosition.y);
        control.SetCameraOrthographicSize(1.6f, 7);
        Assert.Equal(3.6f, control.CameraObject.orthographicSize);
        Assert.Equal(-0.1f, control.Fog.localPosition.y);
    }

    [Fact]
    public void RotateControllerTurnsEachFrameUntilStopped()
    {
        RotateController ball = null, tilted = null, rolled = null;
        // All three objects are created, and get their Speed and Axis, inside Host.Build, before
        // the first Host.Frame.
        Host.Build(() =>
        {
            ball = new GameObject("ball").AddComponent<RotateController>();
            ball.Speed = 40;
            ball.Axis = "y";
            tilted = new GameObject("tilted").AddComponent<RotateController>();
            tilted.Speed = 40;
            tilted.Axis = "x";
            rolled = new GameObject("rolled").AddComponent<RotateController>();
            rolled.Speed = 40;
            rolled.Axis = "z";
        });
        Host.Frame();
        var angle = ball.transform.eulerAngles.y;
        Assert.NotEqual(0, angle);
        Host.Frame();
        // Speed / 4 degrees a frame: one turning, though OnEnable and Start both start it.
        Assert.Equal(10f, ball.transform.eulerAngles.y - angle, 3);
        // The x and z axes turn about themselves.
        Assert.Equal(new Vector3(ball.transform.eulerAngles.y, 0, 0), tilted.transform.eulerAngles);
        Assert.Equal(new Vector3(0, 0, ball.transform.eulerAngles.y), rolled.transform.eulerAngles);

        ball.Stop();
        angle = ball.transform.eulerAngles.y;
        Host.Run(0.5f);
        // After Stop, half a second of frames leaves the y angle exactly where it was.
        Assert.Equal(angle, ball.transform.eulerAngles.y);
    }

    [Fact]
    public void TweenControllerSlidesByDistanceAndBack()
    {
        TweenController panel = null;
        Host.Build(() =>
        {
            var go = new GameObject("panel");
            go.AddComponent<RectTransform>();
            panel = go.AddComponent<TweenController>();
            panel.Distance = 100;
            panel.Duration = 1;
            panel.Axis = "x";
        });
        var rect = panel.GetComponent<RectTransform>();
        // With a Duration of 1, a run of 1.1 s lets the slide finish, so x reaches the Distance of
        // 100 and y stays at 0. After ReverseTween, x is back at 0 within 0.6 s.
        Host.Run(1.1f);
        Assert.Equal(100f, rect.anchoredPosition.x, 2);
        Assert.Equal(0f, rect.anchoredPosition.y);

        panel.ReverseTween();
        Host.Run(0.6f);
        Assert.Equal(0f, rect.anchoredPosition.x, 2);
    }

    [Fact]
    public void CloudDriftsAndWrapsPastFifteen()
    {
        var cloud = new GameObject("cloud").AddComponent<CloudController>();
        cloud.Speed = 1;
        cloud.transform.localPosition = new Vector3(14.55f, 2, 0);
        Host.Run(2 / 60f);
        // At Speed 1 the cloud moves 0.2 in 2/60 s, from 14.55 to 14.75. Within the next 4/60 s it
        // passes 15 and lands at -4.85, with y unchanged.
        Assert.Equal(14.75f, cloud.transform.localPosition.x, 3);
        Host.Run(4 / 60f);
        Assert.Equal(-4.85f, cloud.transform.localPosition.x, 3);
        Assert.Equal(2f, cloud.transform.localPosition.y);
    }

    [Fact]
    public void WizzoTracksThroughThePhonesJavaSide()
    {
        var output = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            var wizzo = new GameObject("wizzo").AddComponent<WizzoController>();
            wizzo.TrackAction(Wizzo.ACTION.LEVELCOMPLETE);
            Host.Pause(true);
            Host.Pause(false);
            Host.Quit();
        }
        finally
        {
            Console.SetOut(output);
        }
        // CallStatic getInstance with an empty argument list returns an object named after its
        // class plus .getInstance(), so every call on that object logs with this prefix. The
        // activity prints as a bare field path because GetStatic adds no brackets.
        var session = "Java sdk.wappier.com.Wappier.getInstance().";
        // Splitting on newline and trimming also removes the carriage return where Console writes
        // CRLF.
        var calls = Array.FindAll(log.ToString().Split('\n'), line => line.StartsWith(session));
        Assert.Equal(new[] { "startSession(com.unity3d.player.UnityPlayer.currentActivity)", "trackAction(LEVELCOMPLETE)", "onPause()", "onResume()", "onPause()" },
            Array.ConvertAll(calls, line => line.Substring(session.Length).Trim()));
        Assert.Contains("Java net.mbc.wizzosdk.Wizzo.getInstance().setCampaign(wizzo)", log.ToString());
    }

    [Fact]
    public void SmallComponentsRunTheirMessagesAndKeepWhatMustSurviveALoad()
    {
        Camera camera = null;
        Host.RegisterScene("Scene", () =>
        {
            new GameObject("fps").AddComponent<FPSDisplay>();
            new GameObject("candle").AddComponent<Animator>().gameObject.AddComponent<CandleController>();
            camera = new GameObject("camera").AddComponent<Camera>();
            camera.gameObject.AddComponent<EnableCameraDepthInForward>();
            new GameObject("music").AddComponent<AudioSourceController>();
        });
        Host.RegisterScene("Empty", () => { });
        Host.LoadScene("Scene");
        Host.Run(0.5f);
        Assert.True(Object.FindObjectOfType<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Idle"));
        Assert.Equal(DepthTextureMode.Depth, camera.depthTextureMode);

        Host.LoadScene("Empty");
        Host.Run(0.5f);
        // After the load into Empty, the FPS display and the music component are still alive, the
        // candle is gone, and no errors were raised.
        Assert.Empty(Host.Errors);
        Assert.NotNull(Object.FindObjectOfType<FPSDisplay>());
        Assert.NotNull(Object.FindObjectOfType<AudioSourceController>());
        Assert.Null(Object.FindObjectOfType<CandleController>());
    }
}
