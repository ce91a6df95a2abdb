// Part of the game server stand-in: gift codes (GIFT_CODE). A code of data.json's "giftCodes" pays its
// reward once to each account, told to the client by UPDATE_MONEY of type BY_GIFT_CODE.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        readonly HashSet<string> usedGiftCodes = new HashSet<string>();

        [Handles(WarpRequestTypeCode.GIFT_CODE)]
        void GiftCode(Request r)
        {
            string code = r.Str("code");
            JsonNode gift = code.Length == 0 ? null : data["giftCodes"][code];
            if (gift == null) r.Reply((int)ResponseData.CODE.GIFTCODE_NOT_TRUE);
            else if (!usedGiftCodes.Add(r.session.account.user.id + "/" + code)) r.Reply((int)ResponseData.CODE.GIFTCODE_USED);
            else
            {
                Credit(r.session.account, Int(gift, "chipType"), (long)gift["amount"], (int)UpdateMoneyTypeCode.BY_GIFT_CODE);
                r.Reply(0);
            }
        }
    }
}
