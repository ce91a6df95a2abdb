// Part of the game server stand-in: the HTTP API's register and forgot-password, on the accounts TCP login
// uses; a device may register up to data.json's "accountsPerDevice" accounts.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
    public sealed partial class Server
    {
        readonly Dictionary<string, int> registeredOnDevice = new Dictionary<string, int>();

        void InitRegister()
        {
            Route("/api/register", (form, request) =>
            {
                if (!HasToken(request)) return null;
                string userName = Field(form, "username"), password = Field(form, "password"), device = Field(form, "device_uuid");
                int made;
                registeredOnDevice.TryGetValue(device, out made);
                MessageID status = MessageID.SUCCESS;
                if (!Regex.IsMatch(userName, "^[A-Za-z0-9]{4,25}$")) status = MessageID.USER_NAME_ERROR;
                else if (password.Length < 4 || password.Length > 12) status = MessageID.PASSWORD_LENGTH_ERROR;
                else if (password == userName) status = MessageID.PASSWORD_SAME_USERNAME;
                else if (FindAccount(a => a.user.userName == userName) != null) status = MessageID.USER_IS_EXIST;
                else if (made >= (int)data["accountsPerDevice"]) status = MessageID.OVERLIMIT_USER_CREATE_IN_DEVICE;
                if (status != MessageID.SUCCESS) return new JsonObject { ["status"] = (int)status };
                NewAccount(userName, password).user.mobile = Field(form, "mobile");
                registeredOnDevice[device] = ++made;
                return new JsonObject { ["status"] = (int)MessageID.SUCCESS, ["data"] = made };
            });
            Route("/api/forgot_password", (form, request) =>
            {
                if (!HasToken(request)) return null;
                string userName = Field(form, "username");
                Account account = FindAccount(a => a.user.userName == userName);
                MessageID status = MessageID.SUCCESS;
                if (account == null) status = MessageID.ACCOUNT_NOT_EXIST;
                else if (string.IsNullOrEmpty(account.user.mobile)) status = MessageID.MOBILE_NOT_EXIST;
                else if (account.user.mobile.TrimStart('0') != Field(form, "mobile")) status = MessageID.MOBILE_NOT_MATCH;
                return new JsonObject { ["status"] = (int)status };
            });
        }
    }
}
