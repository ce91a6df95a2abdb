/*
 * Serializable login body with username, password, and Facebook id and token fields.
 */
using System;

[Serializable]
public class loginRequest
{
    public string username;
    public string password;
    public string fbId;
    public string fbToken;
}
