/*
 * Serializable body carrying a user id, a title and the message text.
 */
using System;

[Serializable]
public class sendMessageRequest
{
    public int userId;
    public string title;
    public string message;
}
