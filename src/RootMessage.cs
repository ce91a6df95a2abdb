/*
 * Serializable holder of a list of Message entries and one separate Message.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootMessage
{
    public List<Message> messages;
    public Message message;
}
