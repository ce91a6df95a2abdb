/*
 * Serializable chat line: the sender's user id and name, plus the message text.
 */
using System;

[Serializable]
public class RootChatData
{
    public int userId;
    public string userName;
    public string message;
}
