/*
 * Serializable per-zone record: level, win and loss counts, and a list of Arch entries.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Stat
{
    public int zoneId;
    public string zoneDesc;
    public int level;
    public int win;
    public int loss;
    public List<Arch> archs;
}
