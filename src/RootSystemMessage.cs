/*
 * Serializable wrapper around a list of SystemMessage entries named messages.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootSystemMessage
{
    public List<SystemMessage> messages;
}
