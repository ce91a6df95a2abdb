/// <summary>
/// Holds an enum of numeric response codes for reward and gift-code outcomes.
/// </summary>
public class ResponseData
{
    public enum CODE
    {
        REWARD_FAIL = 26,
        REWARD_TAKEN = 27,
        GIFTCODE_NOT_TRUE = 28,
        GIFTCODE_USED = 29
    }
}
