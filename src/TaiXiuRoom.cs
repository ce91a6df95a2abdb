/*
 * Serializable room settings: state, countdown, and the minimum and maximum for bet and count.
 */
using System;

[Serializable]
public class TaiXiuRoom
{
    public int chipType;
    public int state;
    public int timeCountDown;
    public int minBet;
    public int maxBet;
    public int minCount;
    public int maxCount;
}
