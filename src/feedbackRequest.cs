/*
 * Serializable feedback body: user id, client version, platform, model, content and type.
 */
using System;

[Serializable]
public class feedbackRequest
{
    public int userId;
    public string clientVersion;
    public string platform;
    public string model;
    public string content;
    public int type;
}
