/*
 * Serializable transfer body: an amount, a user id and a message.
 */
using System;

[Serializable]
public class transferRequest
{
    public int amount;
    public int userId;
    public string message;
}
