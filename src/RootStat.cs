/*
 * Serializable wrapper around a list of Stat entries named data.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootStat
{
    public List<Stat> data;
}
