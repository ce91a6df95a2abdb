/*
 * Serializable pairing of a room id with an integer jackpot.
 */
using System;

[Serializable]
public class SlotJacpot
{
    public int roomId;
    public int jackpot;
}
