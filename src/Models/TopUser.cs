using System;
using System.Collections.Generic;

/// <summary>
/// Serializable leaderboard entry with a position, level and exp progress, gold, and a list of Arch
/// entries.
/// </summary>
[Serializable]
public class TopUser
{
    public int id;
    public string displayName;
    public string avatar;
    public int position;
    public int level;
    public int allLevel;
    public long exp;
    public long target;
    public long gold;
    public List<Arch> archs;
}
