using System.Collections.Generic;

public class PHOM_GameManager : CardGameManager
{
    public Dictionary<string, List<CardData>> suitesOnGame = new Dictionary<string, List<CardData>>();

    public List<CardData> SortCard(int mode)
    {
        return new List<CardData>();
    }

    public override void AddListener()
    {
    }

    public override void RemoveListener()
    {
    }

    public override void OnGotoScene(string sceneName)
    {
    }
}
