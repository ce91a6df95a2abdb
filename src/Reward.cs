/*
 * Serializable pair of integer amounts, gold and koin.
 */
using System;

[Serializable]
public class Reward
{
    public int gold;
    public int koin;
}
