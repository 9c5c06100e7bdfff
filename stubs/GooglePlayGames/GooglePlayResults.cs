// Stands for the Google Play games services plugin's results and status codes (GooglePlayResult,
// GP_AchievementResult, GP_SpanshotLoadResult, GP_DeleteSnapshotResult, GP_GamesStatusCodes) and its
// status line (SA_StatusBar): plain data.
public enum GP_GamesStatusCodes
{
    STATUS_OK,
    STATUS_ACHIEVEMENT_UNLOCKED,
    STATUS_SNAPSHOT_NOT_FOUND
}

public class GooglePlayResult
{
    public readonly GP_GamesStatusCodes Response;

    public GooglePlayResult(GP_GamesStatusCodes response)
    {
        Response = response;
    }

    public bool IsSucceeded
    {
        get { return Response == GP_GamesStatusCodes.STATUS_OK; }
    }

    public string Message
    {
        get { return Response.ToString(); }
    }
}

public class GP_AchievementResult : GooglePlayResult
{
    public readonly string achievementId;

    public GP_AchievementResult(string id, GP_GamesStatusCodes response) : base(response)
    {
        achievementId = id;
    }
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
    public readonly GP_Snapshot Snapshot;

    public GP_SpanshotLoadResult(GP_Snapshot snapshot) : base(GP_GamesStatusCodes.STATUS_OK)
    {
        Snapshot = snapshot;
    }
}

public class GP_DeleteSnapshotResult : GooglePlayResult
{
    public GP_DeleteSnapshotResult(GP_GamesStatusCodes response) : base(response)
    {
    }
}

public static class SA_StatusBar
{
    public static string text;
}
