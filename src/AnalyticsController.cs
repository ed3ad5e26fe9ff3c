/*
 * Reports gameplay and rewarded-ad events to Firebase Analytics. Start initializes the Firebase
 * wrapper, and each Send method then builds a fresh parameter dictionary and logs one event. Level
 * and reset events put their number into the event name itself, so level 12 logs an event named
 * "Level 12" rather than one shared event with a level parameter.
 */
using SA.Common.Pattern;
using System.Collections.Generic;

namespace com.RalleVel.RabbitsVsMutants {
    public class AnalyticsController : GlobalSingleton<AnalyticsController> {
        /// <summary>
        /// These label strings are meant for the "Reward" and "Cancel Reason" parameters of the ad
        /// events, and editing one changes the value recorded wherever it is passed.
        /// </summary>
        public const string AD_REWARD_OFFLINE_MONEY_X2 = "Offline Money x2";
        public const string AD_REWARD_RABBITCORN = "Rabbitcorn";
        public const string AD_REWARD_AUTOTAP = "Autotap";
        public const string AD_REWARD_ENEMY_MONEY_MULTIPLY = "Enemies Money Multiply";

        public const string AD_CANCELED_CLOSED = "Ad closed";
        public const string AD_CANCELED_APP_LEFT = "Application left";

        void Start() {
            FirebaseAnalytics.Init();
        }

        public void SendLevel(uint level, int reset) {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("Reset", Singleton<ResetController>.Instance.TotalResets);
            FirebaseAnalytics.LogEvent(string.Format("Level {0}", level), parameters);
        }

        public void SendReset(int reset) {
            // A null parameter set means the event carries only its name, for example "Reset 3".
            FirebaseAnalytics.LogEvent(string.Format("Reset {0}", reset), null);
        }

        public void SendAdverStart(string reward) {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("Reward", reward);
            FirebaseAnalytics.LogEvent("Ad Started", parameters);
        }

        public void SendAdverWatched(string reward) {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("Reward", reward);
            FirebaseAnalytics.LogEvent("Ad Watched", parameters);
        }

        /// <summary>
        /// The numeric error code is recorded alongside the reward label that was requested.
        /// </summary>
        public void SendAdverLoadFailed(string reward, int errorCode) {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("Reward", reward);
            parameters.Add("Error Code", errorCode);
            FirebaseAnalytics.LogEvent("Ad Load Failed", parameters);
        }

        public void SendAdverCanceled(string reward, string cancelReason) {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("Reward", reward);
            parameters.Add("Cancel Reason", cancelReason);
            FirebaseAnalytics.LogEvent("Ad Canceled", parameters);
        }
    }
}
