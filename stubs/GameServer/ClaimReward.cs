// Part of the game server stand-in: CLAIM_REWARD, by claimRequest's type (ClaimType): an inbox gift is
// paid by Messages.cs; another kind is REWARD_FAIL.
namespace GameServer
{
    public sealed partial class Server
    {
        [Handles(WarpRequestTypeCode.CLAIM_REWARD)]
        void ClaimReward(Request r)
        {
            if (r.Int("type") == (int)ClaimType.MESSAGE) ClaimMessageReward(r);
            else r.Reply((int)ResponseData.CODE.REWARD_FAIL);
        }
    }
}
