/*
 * Serializable claim request: an int type and a string value.
 */
using System;

[Serializable]
public class claimRequest
{
    public int type;
    public string value;
}
