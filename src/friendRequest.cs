/*
 * Serializable request body carrying only the id of a friend.
 */
using System;

[Serializable]
public class friendRequest
{
    public int friendId;
}
