// Part of the game server stand-in: the top-up popup's requests: the card price list (GET_KOIN_EXCHANGE),
// cards (CARD_TOPUP: card payment is a billing service, so a card is only acknowledged and never credited),
// the gold-to-koin and transfer configurations (GET_CONFIG), transfers between players (TRANSFER_GOLD),
// gold to koin (GOLD_TO_KOIN) and the HTTP dealer list (/api/dealer_config).
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// TRANSFER_GOLD's refusals that popup_topup names: below the minimum, no such player.
        /// </summary>
        const int TRANSFER_BELOW_MINIMUM = 34, TRANSFER_NO_PLAYER = 19;

        void InitPayment()
        {
            Route("/api/dealer_config", (form, request) => HasToken(request) ? new JsonObject { ["status"] = 0, ["data"] = Payment("dealers").DeepClone() } : null);
        }

        JsonNode Payment(string key)
        {
            return data["payment"][key];
        }

        [Handles(WarpRequestTypeCode.GET_KOIN_EXCHANGE)]
        void KoinExchange(Request r)
        {
            r.Reply(0, new RootTopup { value = Payment("prices").AsArray().Select(p => Read<ValueTopup>(p)).ToList() });
        }

        [Handles(WarpRequestTypeCode.CARD_TOPUP)]
        void CardTopup(Request r)
        {
            bool carrier = Payment("carriers").AsArray().Any(c => (string)c == r.Str("provider"));
            r.Reply(carrier && r.Str("pin").Length > 0 && r.Str("serial").Length > 0 ? 0 : (int)ResultCode.BAD_REQUEST);
        }

        [Handles(WarpRequestTypeCode.GET_CONFIG)]
        void GetConfig(Request r)
        {
            int type = r.Int("type");
            JsonNode config = type == (int)ConfigType.RATE_GOLD_KOIN ? Payment("exchange") : type == (int)ConfigType.TRANSFER_GOLD ? Payment("transfer") : null;
            if (config == null) r.Reply((int)ResultCode.BAD_REQUEST);
            else r.Reply(0, new RootConfig { type = type, data = Read<DataConfig>(config) });
        }

        [Handles(WarpRequestTypeCode.TRANSFER_GOLD)]
        void TransferGold(Request r)
        {
            DataConfig config = Read<DataConfig>(Payment("transfer"));
            int amount = r.Int("amount");
            Account from = r.session.account, to;
            accounts.TryGetValue(r.Int("userId"), out to);
            if (amount < config.min) r.Reply(TRANSFER_BELOW_MINIMUM);
            else if (to == null || to == from) r.Reply(TRANSFER_NO_PLAYER);
            else if (amount > from.user.gold) r.Reply((int)ResultCode.NOT_ENOUGH_MONEY);
            else
            {
                from.user.gold -= amount;
                Credit(to, 1, (long)Math.Floor(amount * config.rate), (int)UpdateMoneyTypeCode.TRANSFER_GOLD);
                r.Reply(0, from.user);
            }
        }

        [Handles(WarpRequestTypeCode.GOLD_TO_KOIN)]
        void GoldToKoin(Request r)
        {
            DataConfig config = Read<DataConfig>(Payment("exchange"));
            int amount = r.Int("amount");
            UserData u = r.session.account.user;
            if (amount < config.min) r.Reply((int)ResultCode.BAD_REQUEST);
            else if (amount > u.gold) r.Reply((int)ResultCode.NOT_ENOUGH_MONEY);
            else
            {
                u.gold -= amount;
                u.koin += (long)(amount * config.rate);
                r.Reply(0, u);
            }
        }
    }
}
