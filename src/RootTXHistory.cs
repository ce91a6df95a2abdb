/*
 * Serializable wrapper around a list of TXHistory entries named history.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootTXHistory
{
    public List<TXHistory> history;
}
