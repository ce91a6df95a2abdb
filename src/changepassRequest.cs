/*
 * Serializable request body with the old and the new password.
 */
using System;

[Serializable]
public class changepassRequest
{
    public string oldPassword;
    public string newPassword;
}
