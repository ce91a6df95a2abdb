/*
 * Serializable request body carrying a single avatar string.
 */
using System;

[Serializable]
public class avaRequest
{
    public string avatar;
}
