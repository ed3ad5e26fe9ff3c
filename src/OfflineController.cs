/*
 * Pays money for the time the app spent paused while combat was running. On pause it saves the
 * data, which records the save time. On resume it estimates the damage the four friends deal per
 * second over the elapsed time, capped at a maximum. It then converts that damage into killed
 * enemies and money, adds the money, and offers ConfirmVideoView to pay it a second time for
 * watching an ad. A flag lets one resume be skipped.
 */
using System.Numerics;

using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    public class OfflineController : Singleton<OfflineController>
    {
        /// <summary>
        /// Maximum time in seconds where offline progression is generated
        /// </summary>
        [SerializeField]
        private int _maxOfflineProgressionTime;

        /// <summary>
        /// To force Omit of offline progression
        /// </summary>
        private bool _omitOfflineProgression;

        /// <summary>
        /// <see cref="_omitOfflineProgression"/>
        /// </summary>
        public bool OmitOfflineProgression
        {
            get
            {
                return _omitOfflineProgression;
            }

            // OptionsView sets this before opening the achievements or leaderboard UI. The next
            // resume consumes it.
            set
            {
                _omitOfflineProgression = value;
            }
        }

        #region Screen content

        /// <summary>
        /// Screen title
        /// </summary>
        [Header("Screen texts")]
        [SerializeField]
        private string _screenTitle = "Welcome!";

        /// <summary>
        /// Screen upper text
        /// </summary>
        [SerializeField]
        private string _screenUpperText = "While you was offline you earned:";

        /// <summary>
        /// Screen bottom text
        /// </summary>
        [SerializeField]
        private string _screenBottomText = "Do you want to watch a video and duplicate it?";

        /// <summary>
        /// Screen confirm button text
        /// </summary>
        [SerializeField]
        private string _screenConfirmButtomText = "x2!";

        /// <summary>
        /// Screen cancel button text
        /// </summary>
        [SerializeField]
        private string _screenCancelButtomText = "Skip";

        #endregion Screen content

        /// <summary>
        /// Saves when the application is paused and applies the offline progression when it is resumed
        /// </summary>
        /// <param name="pause"> Is the application paused </param>
        private void OnApplicationPause(bool pause)
        {
            // While combat is not running, nothing happens: no save and no reward.
            if (Singleton<CombatController>.Instance.Running == true)
            {
                if (pause == true)
                {
                    var persistanceManager = GlobalSingleton<PersistanceManager>.Instance;
                    // This save records the time of the pause, and the elapsed time on resume is
                    // measured from it.
                    persistanceManager.SaveData();
                }
                else if (_omitOfflineProgression == false)
                {
                    SetOfflineProgression();
                }
                else
                {
                    // The flag skips exactly one resume and is then cleared.
                    _omitOfflineProgression = false;
                }
            }
        }

        /// <summary>
        /// Set the offline progression
        /// </summary>
        public void SetOfflineProgression()
        {
            var progressionController = Singleton<ProgressionController>.Instance;
            // The elapsed seconds are truncated to int for the cap comparison and for the
            // displayed time.
            int timeSinceLastUpdateSeconds = (int)GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.GetTimeSinceLastUpdate();

            // Damage over the full cap, used both when the time is capped and to size the slider
            // limit. For example, a 3600-second cap with friend damage totalling 10 per second
            // gives 36000.
            BigInteger maxOfflineDamage = BigInteger.Multiply(_maxOfflineProgressionTime,
                                                              progressionController.Friend1Damage + progressionController.Friend2Damage + progressionController.Friend3Damage + progressionController.Friend4Damage);
            BigInteger offlineDamage;

            if (timeSinceLastUpdateSeconds >= _maxOfflineProgressionTime)
            {
                offlineDamage = maxOfflineDamage;
            }
            else
            {
                // Below the cap, the elapsed time is read again without the int truncation. For
                // example, 600 seconds at 10 per second gives 6000.
                offlineDamage = BigInteger.Multiply(GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.GetTimeSinceLastUpdate(),
                                                    progressionController.Friend1Damage + progressionController.Friend2Damage + progressionController.Friend3Damage + progressionController.Friend4Damage);
            }

            if (offlineDamage > 0)
            {
                // Integer division drops partial kills. 6000 damage against an enemy life of 100
                // gives 60 kills. Damage below one enemy's life gives no kills, so no reward and
                // no screen.
                BigInteger killedEnemies = offlineDamage / Singleton<ProgressionController>.Instance.EnemiesLife;

                if (killedEnemies > 0)
                {
                    // For example, a multiplier of 2 and 5 money per enemy give 600 for 60 kills.
                    BigInteger offlineReward = BigInteger.Multiply(progressionController.OfflineMoneyMultiplier,
                                                                  killedEnemies * progressionController.EnemiesReward);


                    BigInteger offlineMaxReward = new BigInteger();

                    // When capped, the actual reward is already the maximum, so the slider shows
                    // full. Otherwise the maximum comes from the capped damage: 360 kills give
                    // 3600, and the slider shows 600 of 3600.
                    if (timeSinceLastUpdateSeconds >= _maxOfflineProgressionTime)
                    {
                        offlineMaxReward = offlineReward;
                    }
                    else
                    {
                        BigInteger killedMaxEnemies = maxOfflineDamage / Singleton<ProgressionController>.Instance.EnemiesLife;
                        offlineMaxReward = BigInteger.Multiply(progressionController.OfflineMoneyMultiplier,
                                                               killedMaxEnemies * progressionController.EnemiesReward);
                    }

                    if (offlineReward > 0)
                    {
                        // ConfirmVideoView pays offlineReward again under the duplicate reason
                        // when the ad is watched, which doubles the total. If the view is already
                        // visible, this call does nothing.
                        Singleton<ConfirmVideoView>.Instance.Show(_screenTitle,
                                                                  _screenUpperText,
                                                                  _screenBottomText,
                                                                  offlineReward,
                                                                  PlayerController.MoneyChangeReason.OfflineDuplicateReward,
                                                                  AnalyticsController.AD_REWARD_OFFLINE_MONEY_X2,
                                                                  _screenConfirmButtomText,
                                                                  _screenCancelButtomText,
                                                                  maxReward: offlineMaxReward,
                                                                  maxRewardInfo: string.Format("Time offline: {0} (max: {1})",
                                                                                               UIHelper.FormatTime(timeSinceLastUpdateSeconds, false),
                                                                                               UIHelper.FormatTime(_maxOfflineProgressionTime, false)));

                        // The base reward is added immediately, whether or not the offer is shown
                        // or accepted.
                        Singleton<PlayerController>.Instance.AddMoney(offlineReward, PlayerController.MoneyChangeReason.OfflineReward);
                    }
                }
            }
        }
    }
}
