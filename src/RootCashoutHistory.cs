using System;

[Serializable]
public class RootCashoutHistory
{
}
