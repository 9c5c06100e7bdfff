// Stands for the Google Play games services plugin's saved games (GooglePlaySavedGamesManager,
// GP_Snapshot, GP_SnapshotMeta, GP_SnapshotConflict): snapshots kept in memory by title, so that a load
// lists what was saved. OtherDeviceSave stands for another device of the same player saving: this
// device's next save under that title meets a conflict, which the listener resolves. Each answer
// comes on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using SA.Common.Pattern;
using UnityEngine;

public class GooglePlaySavedGamesManager : Singleton<GooglePlaySavedGamesManager>
{
    public static event Action<GooglePlayResult> ActionAvailableGameSavesLoaded;
    public static event Action<GP_SnapshotConflict> ActionConflict;
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult;
    public static event Action<GP_DeleteSnapshotResult> ActionGameSaveRemoved;

    // What the last load listed.
    public List<GP_SnapshotMeta> AvailableGameSaves = new List<GP_SnapshotMeta>();

    private readonly Dictionary<string, GP_Snapshot> _snapshots = new Dictionary<string, GP_Snapshot>();
    private readonly HashSet<string> _savedElsewhere = new HashSet<string>();

    static GooglePlaySavedGamesManager()
    {
        Host.ResetHooks += () =>
        {
            ActionAvailableGameSavesLoaded = null;
            ActionConflict = null;
            ActionGameSaveResult = null;
            ActionGameSaveRemoved = null;
        };
    }

    public void LoadAvailableSavedGames()
    {
        AvailableGameSaves = _snapshots.Values.Select(s => s.meta).ToList();
        Answer(() => ActionAvailableGameSavesLoaded?.Invoke(new GooglePlayResult(GP_GamesStatusCodes.STATUS_OK)));
    }

    public void CreateNewSnapshot(string name, string description, Texture2D image, string data, long playedTime)
    {
        var snapshot = NewSnapshot(name, description);
        if (_savedElsewhere.Contains(name))
        {
            Answer(() => ActionConflict?.Invoke(new GP_SnapshotConflict(snapshot, _snapshots[name], this)));
            return;
        }
        Store(snapshot);
    }

    public void DeleteSpanshotByName(string name)
    {
        var found = _snapshots.Remove(name);
        Answer(() => ActionGameSaveRemoved?.Invoke(new GP_DeleteSnapshotResult(found ? GP_GamesStatusCodes.STATUS_OK : GP_GamesStatusCodes.STATUS_SNAPSHOT_NOT_FOUND)));
    }

    public void OtherDeviceSave(string name, string description)
    {
        _snapshots[name] = NewSnapshot(name, description);
        _savedElsewhere.Add(name);
    }

    internal void Store(GP_Snapshot snapshot)
    {
        _snapshots[snapshot.meta.Title] = snapshot;
        _savedElsewhere.Remove(snapshot.meta.Title);
        Answer(() => ActionGameSaveResult?.Invoke(new GP_SpanshotLoadResult(snapshot)));
    }

    private static GP_Snapshot NewSnapshot(string name, string description)
    {
        return new GP_Snapshot {meta = new GP_SnapshotMeta {Title = name, Description = description, LastModifiedTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()}};
    }
}

public class GP_Snapshot
{
    public GP_SnapshotMeta meta;
}

public class GP_SnapshotMeta
{
    public string Title;
    public string Description;
    public long LastModifiedTimestamp;
}

public class GP_SnapshotConflict
{
    public readonly GP_Snapshot Snapshot;
    public readonly GP_Snapshot ConflictingSnapshot;
    private readonly GooglePlaySavedGamesManager _manager;

    public GP_SnapshotConflict(GP_Snapshot snapshot, GP_Snapshot conflictingSnapshot, GooglePlaySavedGamesManager manager)
    {
        Snapshot = snapshot;
        ConflictingSnapshot = conflictingSnapshot;
        _manager = manager;
    }

    // The chosen snapshot is kept, and the save answers with it.
    public void Resolve(GP_Snapshot snapshot)
    {
        _manager.Store(snapshot);
    }
}
