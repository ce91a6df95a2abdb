using System;

[Serializable]
public class RootCashout
{
}
