/*
 * Serializable chat entry pairing the sender's UserData with the message text.
 */
using System;

[Serializable]
public class RootWorldChat
{
    public UserData user;
    public string message;
}
