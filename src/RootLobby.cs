/*
 * Serializable wrapper around a list of Lobby entries named lobbies.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootLobby
{
    public List<Lobby> lobbies;
}
