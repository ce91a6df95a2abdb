/*
 * Serializable request body carrying only one message id.
 */
using System;

[Serializable]
public class messageRequest
{
    public int msgId;
}
