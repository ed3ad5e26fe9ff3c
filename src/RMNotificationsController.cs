/*
 * Adds one local notification to the base scheduling: a message that the money multiply power-up
 * is available again, timed to the end of its disabled period. ExitView.ExitGame calls
 * SetNotifications just before quitting.
 */
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    /// <summary>
    /// Controller to manage local notifications
    /// </summary>
    public class RMNotificationsController : NotificationsController
    {
        /// <summary>
        /// Money multipy available notification
        /// </summary>
        [SerializeField]
        private string _moneyMultiplyAvailableNotification;

        public override void SetNotifications()
        {
            // The base notifications are scheduled first, then the extra one.
            base.SetNotifications();

            // HasInstance guards against either singleton being absent, for example during
            // shutdown.
            if (SA.Common.Pattern.Singleton<UM_NotificationController>.HasInstance == true && Singleton<PowerUpsController>.HasInstance == true)
            {
                if (Singleton<PowerUpsController>.Instance.MoneyMultiplyDisabled == true)
                {
                    // The title is the product name, and {0} in the configured message receives
                    // the multiplier. The delay is the remaining disabled time, truncated to int.
                    SA.Common.Pattern.Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification(
                        Application.productName,
                        string.Format(_moneyMultiplyAvailableNotification, Singleton<PowerUpsController>.Instance.MoneyMultiply),
                        (int)Singleton<PowerUpsController>.Instance.MoneyMultiplyDisabledTimeLeft);
                }
            }
        }
    }
}
