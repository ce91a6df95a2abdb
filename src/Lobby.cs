/*
 * Serializable lobby entry that links an id and a name to a game id.
 */
using System;

[Serializable]
public class Lobby
{
    public int id;
    public int gameId;
    public string name;
}
