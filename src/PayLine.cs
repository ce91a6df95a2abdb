/*
 * Serializable pay line: a line number and a list of matched integers.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PayLine
{
    public int line;
    public List<int> matched;
}
