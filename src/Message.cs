/*
 * Serializable inbox message holding sender details, a title, content, an int value, a status and
 * a creation date string.
 */
using System;

[Serializable]
public class Message
{
    public int id;
    public int type;
    public int status;
    public int senderId;
    public string senderName;
    public string senderAvatar;
    public string title;
    public string content;
    public int value;
    public string createdDate;
}
