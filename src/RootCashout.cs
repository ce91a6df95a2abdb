/*
 * Serializable wrapper around a list of CashoutData items named rewards.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootCashout
{
    public List<CashoutData> rewards;
}
