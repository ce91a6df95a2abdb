/*
 * Serializable data for one achievement, with its progress held as actual and target.
 */
using System;

[Serializable]
public class Achievement
{
    public int id;
    public int zoneId;
    public string desc;
    public int actual;
    public int target;
    public int gold;
    public int koin;
    public int status;
}
