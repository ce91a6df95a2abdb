using System.Collections.Generic;

public class MAUBINH_GameManager : CardGameManager
{
    public MAUBINH_State state;

    public List<List<CardData>> GetSuites()
    {
        return new List<List<CardData>>();
    }

    public void SwapChi()
    {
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
