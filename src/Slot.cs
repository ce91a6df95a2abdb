/*
 * Serializable pair of integers, pot and bet.
 */
using System;

[Serializable]
public class Slot
{
    public int pot;
    public int bet;
}
