/// <summary>
/// Where the game server is (this machine unless set otherwise), the session the last login issued,
/// and how many unanswered keep-alives start and then end a recovery.
/// </summary>
public static class WarpConfig
{
    public static string host = "127.0.0.1";

    public static int port = 9933;

    public static long session_id;

    public static int pendingKeepAliveIntervalsLimit = 3;

    public static int recoveryInterval = 9;
}
