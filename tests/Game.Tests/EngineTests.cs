using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Each test starts from an empty world and a fresh save folder.
public abstract class EngineTest
{
    protected EngineTest()
    {
        Host.Reset();
        Host.DataPath = Directory.CreateTempSubdirectory().FullName;
    }
}

// Rules of the engine stand-in that the game's code relies on.
public class EngineTests : EngineTest
{
    private class Probe : MonoBehaviour
    {
        public int Value;
        public int SeenAtAwake = -1;
        public string Log = "";

        private void Awake()
        {
            SeenAtAwake = Value;
        }

        private IEnumerator Steps()
        {
            yield return new WaitForSeconds(0.5f);
            Log += "waited ";
            yield return null;
            Log += "next ";
        }

        private void Ping()
        {
            Log += "ping ";
        }
    }

    [Fact]
    public void InstantiateClonesThePrefabAndPointsInsideTheClone()
    {
        ExitTileController prefab = null;
        Host.Build(() =>
        {
            prefab = new GameObject("exit").AddComponent<ExitTileController>();
            prefab.FirstBlock = new GameObject("first");
            prefab.FirstBlock.transform.SetParent(prefab.transform);
            prefab.Column = new GameObject("column");
            Host.MarkAsset(prefab.gameObject);
        });
        Host.Frame();
        Assert.Null(Object.FindObjectOfType<ExitTileController>());

        var clone = Object.Instantiate(prefab.gameObject).GetComponent<ExitTileController>();
        Assert.NotSame(prefab.FirstBlock, clone.FirstBlock);
        Assert.Same(clone.transform, clone.FirstBlock.transform.parent);
        Assert.Same(prefab.Column, clone.Column);
        Assert.Same(clone, Object.FindObjectOfType<ExitTileController>());

        Object.Destroy(clone.gameObject);
        Assert.True(clone != null);
        Host.Frame();
        Assert.True(clone == null && clone.FirstBlock == null);
        Assert.False(prefab == null);
    }

    [Fact]
    public void SceneLoadKeepsOnlyKeptObjectsAndWakesAfterTheBuild()
    {
        Probe probe = null, hidden = null;
        Host.RegisterScene("Next", () =>
        {
            probe = new GameObject("probe").AddComponent<Probe>();
            probe.Value = 7;
            hidden = new GameObject("hidden").AddComponent<Probe>();
            hidden.gameObject.SetActive(false);
        });
        var kept = new GameObject("kept");
        Object.DontDestroyOnLoad(kept);
        var dropped = new GameObject("dropped");

        SceneManager.LoadScene("Next");
        Assert.Null(probe);
        Host.Frame();
        Assert.Equal("Next", Host.ActiveScene);
        Assert.True(kept != null && dropped == null);
        Assert.Equal(7, probe.SeenAtAwake);
        Assert.Equal(-1, hidden.SeenAtAwake);
        hidden.gameObject.SetActive(true);
        Assert.Equal(0, hidden.SeenAtAwake);
    }

    [Fact]
    public void CoroutinesAndInvokesRunOnGameTime()
    {
        var probe = new GameObject("probe").AddComponent<Probe>();
        probe.StartCoroutine("Steps");
        probe.Invoke("Ping", 1);
        Host.Run(0.45f);
        Assert.Equal("", probe.Log);
        Host.Run(0.05f);
        Assert.Equal("waited ", probe.Log);
        Host.Frame();
        Assert.Equal("waited next ", probe.Log);
        Host.Run(0.5f);
        Assert.Equal("waited next ping ", probe.Log);

        probe.StartCoroutine("Steps");
        probe.gameObject.SetActive(false);
        probe.gameObject.SetActive(true);
        Host.Run(1);
        Assert.Equal("waited next ping ", probe.Log);
    }
}
