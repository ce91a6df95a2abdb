/*
 * Serializable request body whose message ids travel as one string.
 */
using System;

[Serializable]
public class deleteMessRequest
{
    public string msgIds;
}
