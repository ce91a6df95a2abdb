/// <summary>
/// Tien Len's table: the card table, with the 3 of spades played last by the winner (đút 3 bích) or left in
/// a loser's hand (thối 3 bích) shown on the seats.
/// </summary>
public class TLMN_GameManager : CardGameManager
{
    public override void AddListener()
    {
        base.AddListener();
        TemplateWarpClient._wc.OnDut3Bich += _wc_OnDut3Bich;
        TemplateWarpClient._wc.OnThoi3Bich += _wc_OnThoi3Bich;
    }

    public override void RemoveListener()
    {
        base.RemoveListener();
        TemplateWarpClient._wc.OnDut3Bich -= _wc_OnDut3Bich;
        TemplateWarpClient._wc.OnThoi3Bich -= _wc_OnThoi3Bich;
    }

    void _wc_OnDut3Bich(int userId)
    {
        if (Seat(userId) != null)
            Seat(userId).SetStatus("Đút 3 bích");
    }

    void _wc_OnThoi3Bich(int loserId, int winnerId)
    {
        if (Seat(loserId) != null)
        {
            Seat(loserId).SetStatus("Thối 3 bích");
            GameUIController.CreateCoinRainEfx(winnerId, loserId, 0.3f, 10);
        }
    }
}
