/*
 * Serializable list of gold amounts for the days-login rewards.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DaysLogin
{
    public List<long> gold;
}
