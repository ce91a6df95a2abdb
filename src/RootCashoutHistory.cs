/*
 * Serializable wrapper around a list of CashoutData entries named history.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootCashoutHistory
{
    public List<CashoutData> history;
}
