using System;

[Serializable]
public class CasinoTurnData
{
}
