using System;

[Serializable]
public class DaysLogin
{
}
