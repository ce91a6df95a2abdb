/*
 * Serializable request body carrying only one user id.
 */
using System;

[Serializable]
public class userRequest
{
    public int userId;
}
