/*
 * Serializable request body carrying only a lobby id.
 */
using System;

[Serializable]
public class lobbyRequest
{
    public int lobbyId;
}
