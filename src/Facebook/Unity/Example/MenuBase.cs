/*
 * Two example menus built on MenuBase draw buttons in GetGui and fire Facebook SDK calls when
 * pressed; app-link results go back through the inherited HandleResult, while the event menu sets
 * Status and writes a log line itself.
 */
namespace Facebook.Unity.Example
{
    using System.Collections.Generic;
    using UnityEngine;

    internal class AppLinks : MenuBase
    {
        protected override void GetGui()
        {
            if (this.Button("Get App Link"))
            {
                FB.GetAppLink(this.HandleResult);
            }

            // The && short-circuits, so outside mobile builds the button is never drawn and
            // FB.Mobile is never reached.
            if (Constants.IsMobile && this.Button("Fetch Deferred App Link"))
            {
                FB.Mobile.FetchDeferredAppLinkData(this.HandleResult);
            }
        }
    }

    internal class AppEvents : MenuBase
    {
        // Log an app event
        protected override void GetGui ()
        {
            if (this.Button("Log FB App Event")) {
                this.Status = "Logged FB.AppEvent";
                // The null middle argument passes no value to sum; the dictionary carries a single
                // description parameter with the event.
                FB.LogAppEvent(
                    AppEventName.UnlockedAchievement,
                    null,
                    new Dictionary<string, object>() { { AppEventParameterName.Description, "Clicked 'Log AppEvent' button" } }
                    );
                LogView.AddLog("You may see results showing up at https://www.facebook.com/analytics/" + FB.AppId);
            }

        }
    }
}
