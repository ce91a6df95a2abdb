using System;

/// <summary>
/// Where the game server is (this machine, port 9933, unless the GAME_TCP_PORT setting says otherwise),
/// the session the last login issued, and how many unanswered keep-alives start and then end a recovery.
/// </summary>
public static class WarpConfig
{
    public static string host = "127.0.0.1";

    public static int port = int.Parse(Environment.GetEnvironmentVariable("GAME_TCP_PORT") ?? "9933");

    public static long session_id;

    public static int pendingKeepAliveIntervalsLimit = 3;

    public static int recoveryInterval = 9;
}
