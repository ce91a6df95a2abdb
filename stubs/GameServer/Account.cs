// Part of the game server stand-in: a player's account. The profile the client sees is the UserData of
// src/; the rest stays on the server. Features keep their own per-account state beside it.
namespace GameServer
{
    public sealed class Account
    {
        public readonly UserData user = new UserData();
        public string password = string.Empty;
        public string deviceId = string.Empty;
        public bool blocked;
    }
}
