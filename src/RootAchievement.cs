/*
 * Serializable wrapper around a list of Achievement records named data.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootAchievement
{
    public List<Achievement> data;
}
