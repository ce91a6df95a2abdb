/*
 * Serializable setting pair made of an int minimum and a double rate.
 */
using System;

[Serializable]
public class DataConfig
{
    public int min;
    public double rate;
}
