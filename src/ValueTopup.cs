/*
 * Serializable top-up value pairing a string type and money with gold.
 */
using System;

[Serializable]
public class ValueTopup
{
    public string type;
    public double money;
    public long gold;
}
