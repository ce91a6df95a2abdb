/*
 * Serializable request body carrying only a game id.
 */
using System;

[Serializable]
public class gameRequest
{
    public int gameId;
}
