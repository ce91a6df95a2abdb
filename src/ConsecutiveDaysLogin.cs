using System;

[Serializable]
public class ConsecutiveDaysLogin
{
}
