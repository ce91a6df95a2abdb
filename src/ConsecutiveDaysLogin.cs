/*
 * Serializable login-streak reward data, held as a list of days and a list of gold amounts.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ConsecutiveDaysLogin
{
    public List<int> days;
    public List<long> gold;
}
