/*
 * Serializable message-list request body: a status and a page number.
 */
using System;

[Serializable]
public class getMessageRequest
{
    public int status;
    public int page;
}
