using System;

[Serializable]
public class TurnData
{
    public int userId;
    public int loserId;
    public int winnerId;
}
