/*
 * Serializable system notice: title, content, display type, extra data and a creation date string.
 */
using System;

[Serializable]
public class SystemMessage
{
    public string title;
    public string content;
    public int contentDisplayType;
    public string contentData;
    public string createdDate;
}
