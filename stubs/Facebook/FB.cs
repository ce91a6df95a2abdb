// Stand-in for the Facebook SDK for Unity (Facebook.Unity: FB, FB.Mobile, AccessToken, the results and
// delegates, app event names): a sign-in that succeeds for the account id and token the engine's settings
// give; app events and app links are printed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game")]

namespace Facebook.Unity
{
    /// <summary>
    /// Each call builds its result at once and hands it to the callback: a login with both
    /// EngineSettings values set stores a new current AccessToken and returns a JSON raw result,
    /// otherwise it clears the token and reports a cancel; app events are recorded in
    /// LoggedAppEvents and printed to standard output.
    /// </summary>
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IAppLinkResult : IResult
    {
    }

    public class ResultBase : IResult
    {
        public string Error { get; internal set; }
        public bool Cancelled { get; internal set; }
        public string RawResult { get; internal set; }

        public override string ToString()
        {
            return "Error=" + (Error ?? "null") + " Cancelled=" + Cancelled + " RawResult=" + (RawResult ?? "null");
        }
    }

    public class LoginResult : ResultBase, ILoginResult
    {
        public AccessToken AccessToken { get; internal set; }
    }

    public class AppLinkResult : ResultBase, IAppLinkResult
    {
        public string Url { get; internal set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }
        public string TokenString { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }

        internal AccessToken(string userId, string tokenString, IEnumerable<string> permissions)
        {
            UserId = userId;
            TokenString = tokenString;
            Permissions = permissions.ToList();
        }

        public override string ToString()
        {
            return "AccessToken UserId=" + UserId + " TokenString=" + TokenString + " Permissions=" + string.Join(",", Permissions);
        }
    }

    public static class AppEventName
    {
        public const string UnlockedAchievement = "fb_mobile_achievement_unlocked";
    }

    public static class AppEventParameterName
    {
        public const string Description = "fb_description";
    }

    internal static class Constants
    {
        internal static bool IsMobile
        {
            // Fixed at false here, while the SDK reports whether the build runs on a mobile
            // platform.
            get { return false; }
        }
    }

    /// <summary>
    /// One call of FB.LogAppEvent, kept in FB.LoggedAppEvents.
    /// </summary>
    public class LoggedAppEvent
    {
        public string Name;
        public float? ValueToSum;
        public Dictionary<string, object> Parameters;
    }

    /// <summary>
    /// Callbacks are called at once. A login succeeds when EngineSettings.facebookUserId and facebookToken
    /// are both set; otherwise it is cancelled and leaves no one logged in.
    /// </summary>
    public static class FB
    {
        public const string StandInAppId = "100000000000000";

        public static readonly List<LoggedAppEvent> LoggedAppEvents = new List<LoggedAppEvent>();

        static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        public static string AppId
        {
            // This is always the fixed StandInAppId, where the SDK returns the app id from the
            // project's Facebook settings.
            get { return StandInAppId; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>
        /// This body is empty here, while the SDK's call logs an app activation event.
        /// </summary>
        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string userId = EngineSettings.facebookUserId;
            string token = EngineSettings.facebookToken;
            List<string> granted = permissions == null ? new List<string>() : permissions.ToList();
            LoginResult result = new LoginResult();
            if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(token))
            {
                AccessToken.CurrentAccessToken = new AccessToken(userId, token, granted);
                IsLoggedIn = true;
                result.AccessToken = AccessToken.CurrentAccessToken;
                result.RawResult = JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    { "user_id", userId },
                    { "access_token", token },
                    { "granted_permissions", string.Join(",", granted) },
                    { "callback_id", "1" }
                }, jsonOptions);
            }
            else
            {
                AccessToken.CurrentAccessToken = null;
                IsLoggedIn = false;
                result.Cancelled = true;
                result.RawResult = "{\"cancelled\":true,\"callback_id\":\"1\"}";
            }
            if (callback != null) callback(result);
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            string url = "https://fb.me/" + AppId;
            AppLinkResult result = new AppLinkResult();
            result.Url = url;
            result.RawResult = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "url", url },
                { "target_url", url },
                { "ref", string.Empty },
                { "callback_id", "1" }
            }, jsonOptions);
            if (callback != null) callback(result);
        }

        /// <summary>
        /// Prints "FB.LogAppEvent name params" and keeps the event in LoggedAppEvents.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            LoggedAppEvents.Add(new LoggedAppEvent { Name = logEvent, ValueToSum = valueToSum, Parameters = parameters });
            string line = "FB.LogAppEvent " + logEvent + " " + JsonSerializer.Serialize(parameters ?? new Dictionary<string, object>(), jsonOptions);
            if (valueToSum.HasValue) line += " " + valueToSum.Value;
            Console.Out.WriteLine(line);
        }

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                AppLinkResult result = new AppLinkResult();
                result.RawResult = "{\"did_complete\":true,\"callback_id\":\"1\"}";
                if (callback != null) callback(result);
            }
        }
    }
}
