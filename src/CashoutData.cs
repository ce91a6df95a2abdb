using System;

[Serializable]
public class CashoutData
{
}
