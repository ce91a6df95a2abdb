/*
 * Serializable login reward setup that groups the consecutive-day rewards with the per-day gold
 * rewards.
 */
using System;

[Serializable]
public class DailyLogin
{
    public ConsecutiveDaysLogin consecutive_days_login;
    public DaysLogin days_login;
}
