/*
 * Serializable data pairing a type code with a description text.
 */
using System;

[Serializable]
public class BadData
{
    public int type;
    public string desc;
}
