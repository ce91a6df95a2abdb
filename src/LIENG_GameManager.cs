public class LIENG_GameManager : CardGameManager
{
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
