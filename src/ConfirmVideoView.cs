/*
 * Runs a modal offer that pays a money reward when the player watches a rewarded video ad. Show
 * fills the texts, stores the reward, its money-change reason and the analytics reason, and
 * enables the confirm button only once an ad is ready. Confirm subscribes to the ad lifecycle
 * events and asks AdsController to play the ad. Each event handler detaches the handlers that can
 * no longer matter and reports to analytics, and only the rewarded event pays and hides the view.
 * The fields set by Show are read by the handlers and cleared by Hide, so Show must run before
 * Confirm.
 */
using System.Numerics;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace com.RalleVel.RabbitsVsMutants
{
    /// <summary>
    /// Video view element
    /// </summary>
    public class ConfirmVideoView : Singleton<ConfirmVideoView>
    {
        /// <summary>
        /// Confirm panel
        /// </summary>
        [SerializeField]
        private RectTransform _confirmVideoPanel;

        /// <summary>
        /// Title text
        /// </summary>
        [SerializeField]
        private TMP_Text _titleText;

        /// <summary>
        /// Upper description
        /// </summary>
        [SerializeField]
        private TMP_Text _upperDescriptionText;

        /// <summary>
        /// Bottom <see cref="_upperDescriptionText"/>
        /// </summary>
        [SerializeField]
        private TMP_Text _bottomDescriptionText;

        /// <summary>
        /// Reward text
        /// </summary>
        [SerializeField]
        private TMP_Text _rewardText;

        /// <summary>
        /// Reward image
        /// </summary>
        [SerializeField]
        private Image _image;

        /// <summary>
        /// Confirm button
        /// </summary>
        [SerializeField]
        private Button _onConfirmButton;

        /// <summary>
        /// Confirm button text
        /// </summary>
        [SerializeField]
        private TMP_Text _onConfirmButtonText;

        /// <summary>
        /// Cancel button
        /// </summary>
        [SerializeField]
        private Button _onCancelButton;

        /// <summary>
        /// Cancel button text
        /// </summary>
        [SerializeField]
        private TMP_Text _onCancelButtonText;

        /// <summary>
        /// Text shown while is waiting for the ads to be ready
        /// </summary>
        [SerializeField]
        private TMP_Text _waitForAdsText;
        
        /// <summary>
        /// Rewards up to a limit
        /// </summary>
        [SerializeField]
        private Slider _rewardSlider;

        /// <summary>
        /// Rewards up to a limit description
        /// </summary>
        [SerializeField]
        private TMP_Text _rewardSliderInfo;

        /// <summary>
        /// Rewards up to a limit fulfill image
        /// </summary>
        [SerializeField]
        private Image _rewardSliderFulfillImage;

        /// <summary>
        /// Rewards up to a limit normal color
        /// </summary>
        [SerializeField]
        private Color _rewardSliderColor;

        /// <summary>
        /// Rewards up to a limit full color
        /// </summary>
        [SerializeField]
        private Color _rewardSliderFullColor;

        /// <summary>
        /// Reward that will be provided
        /// </summary>
        private BigInteger _reward; 

        /// <summary>
        /// Change money reason
        /// </summary>
        private PlayerController.MoneyChangeReason _changeMoneyReason;

        /// <summary>
        /// Reward reason
        /// </summary>
        private string _rewardReason;

        /// <summary>
        /// Is active
        /// </summary>
        private bool _isVisible;

        /// <summary>
        /// The ad events are reached through the type name, so they outlive this component.
        /// Detaching every handler here stops a destroyed view from being called back, whatever
        /// stage the ad flow had reached.
        /// </summary>
        private void OnDestroy()
        {
            GoogleMobileAd.OnRewardedVideoLoaded -= GoogleMobileAd_OnRewardedVideoLoaded;
            GoogleMobileAd.OnRewardedVideoStarted -= GoogleMobileAd_OnRewardedVideoStarted;
            GoogleMobileAd.OnRewardedVideoAdFailedToLoad -= GoogleMobileAd_OnRewardedVideoAdFailedToLoad;
            GoogleMobileAd.OnRewardedVideoAdClosed -= GoogleMobileAd_OnRewardedVideoAdClosed;
            GoogleMobileAd.OnRewardedVideoAdLeftApplication -= GoogleMobileAd_OnRewardedVideoAdLeftApplication;
            GoogleMobileAd.OnRewarded -= GoogleMobileAd_OnRewarded;
        }

        /// <summary>
        /// Show the view to the player
        /// </summary>
        /// <param name="title"> <see cref="_titleText"/> </param>
        /// <param name="upperDescription"> <see cref="_upperDescriptionText"/> </param>
        /// <param name="bottomDescription"> <see cref="_bottomDescriptionText"/> </param>
        /// <param name="reward"> <see cref="_reward"/> </param>
        /// <param name="changeMoneyReason"> <see cref="_changeMoneyReason"/> </param>
        /// <param name="adRewardReason"> <see cref="_rewardReason"/> </param>
        /// <param name="confirmText"> <see cref="_onConfirmButtonText"/> </param>
        /// <param name="cancelText"> <see cref="_onCancelButtonText"/> </param>
        /// <param name="image"> <see cref="_image"/> </param>
        /// <param name="maxReward"> Reward limit shown in <see cref="_rewardSlider"/> </param>
        /// <param name="maxRewardInfo"> <see cref="_rewardSliderInfo"/> </param>
        public void Show(
            string title,
            string upperDescription,
            string bottomDescription,
            BigInteger reward,
            PlayerController.MoneyChangeReason changeMoneyReason,
            string adRewardReason,
            string confirmText = "Ok",
            string cancelText = "Skip",
            Sprite image = null,
            BigInteger maxReward = null,
            string maxRewardInfo = "")
        {
            // A call made while the view is visible is ignored completely, so a second offer
            // cannot overwrite the reward, reasons or texts of the offer already on screen.
            if (_isVisible == false)
            {
                _isVisible = true;

                _titleText.text = title;
                _upperDescriptionText.text = upperDescription;
                _bottomDescriptionText.text = bottomDescription;
                // Only the displayed text is formatted with a suffix. The raw value is kept in
                // _reward, and that is the amount paid later.
                _rewardText.text = reward.FormatWithSuffix();

                // Reward and the analytics calls read these three fields later. They stay set
                // until Hide resets them.
                _reward = reward;
                _changeMoneyReason = changeMoneyReason;
                _rewardReason = adRewardReason;

                // With no sprite, the image object is hidden so that it does not show a sprite
                // left over from an earlier offer.
                if (image != null)
                {
                    _image.sprite = image;
                    _image.preserveAspect = true;
                    _image.gameObject.SetActive(true);
                }
                else
                {
                    _image.gameObject.SetActive(false);
                }

                _onConfirmButtonText.text = confirmText;
                _onCancelButtonText.text = cancelText;

                _confirmVideoPanel.gameObject.SetActive(true);

                // The slider appears only when the limit is positive. With null or zero it stays
                // inactive, as Hide left it. The fill uses the full color only when the slider
                // value is exactly 1, for example when the reward equals maxReward.
                if (maxReward != null && maxReward > 0)
                {
                    _rewardSliderInfo.text = maxRewardInfo;
                    _rewardSlider.value = BigInteger.Normalize(_reward, maxReward);
                    _rewardSliderFulfillImage.color = _rewardSlider.value == 1 ? _rewardSliderFullColor : _rewardSliderColor;
                    _rewardSlider.gameObject.SetActive(true);
                }

                // The confirm button is interactive only when a rewarded video is ready. Otherwise
                // a waiting text is shown and GoogleMobileAd_OnRewardedVideoLoaded enables the
                // button later.
                if (GoogleMobileAd.IsRewardedVideoReady == true)
                {
                    _waitForAdsText.gameObject.SetActive(false);
                    UIHelper.SetButtonInteractable(_onConfirmButton, true, 0.5f);
                }
                else
                {
                    _waitForAdsText.gameObject.SetActive(true);
                    UIHelper.SetButtonInteractable(_onConfirmButton, false, 0.2f);
                    GoogleMobileAd.OnRewardedVideoLoaded += GoogleMobileAd_OnRewardedVideoLoaded;
                }
            }
        }

        private void GoogleMobileAd_OnRewardedVideoLoaded()
        {
            // The handler detaches itself first, so later load events do not touch the button.
            // Hide also detaches it, in case the offer closes before any ad loads.
            GoogleMobileAd.OnRewardedVideoLoaded -= GoogleMobileAd_OnRewardedVideoLoaded;

            _waitForAdsText.gameObject.SetActive(false);
            UIHelper.SetButtonInteractable(_onConfirmButton, true, 0.5f);
        }

        /// <summary>
        /// Confirm the offer
        /// </summary>
        public void Confirm()
        {
            // The handlers are attached before the ad is requested, so no event raised during
            // ShowRewardedVideoAd is missed. They read _rewardReason and _reward, so this relies
            // on a preceding Show.
            GoogleMobileAd.OnRewardedVideoStarted += GoogleMobileAd_OnRewardedVideoStarted;
            GoogleMobileAd.OnRewardedVideoAdFailedToLoad += GoogleMobileAd_OnRewardedVideoAdFailedToLoad;
            GoogleMobileAd.OnRewardedVideoAdClosed += GoogleMobileAd_OnRewardedVideoAdClosed;
            GoogleMobileAd.OnRewardedVideoAdLeftApplication += GoogleMobileAd_OnRewardedVideoAdLeftApplication;
            GoogleMobileAd.OnRewarded += GoogleMobileAd_OnRewarded;

            GlobalSingleton<AdsController>.Instance.ShowRewardedVideoAd();
        }

        private void GoogleMobileAd_OnRewardedVideoStarted()
        {
            // Once playback has started the ad can no longer fail to load, so only the start and
            // failure handlers are dropped. The closed, left-application and rewarded handlers
            // stay attached to end the flow.
            GoogleMobileAd.OnRewardedVideoStarted -= GoogleMobileAd_OnRewardedVideoStarted;
            GoogleMobileAd.OnRewardedVideoAdFailedToLoad -= GoogleMobileAd_OnRewardedVideoAdFailedToLoad;

            GlobalSingleton<AnalyticsController>.Instance.SendAdverStart(_rewardReason);
        }

        private void GoogleMobileAd_OnRewardedVideoAdFailedToLoad(int errorCode)
        {
            // A load failure ends the flow: all five handlers are detached and the error code goes
            // to analytics. The view stays open, so the player can press confirm again.
            GoogleMobileAd.OnRewardedVideoStarted -= GoogleMobileAd_OnRewardedVideoStarted;
            GoogleMobileAd.OnRewardedVideoAdFailedToLoad -= GoogleMobileAd_OnRewardedVideoAdFailedToLoad;
            GoogleMobileAd.OnRewarded -= GoogleMobileAd_OnRewarded;
            GoogleMobileAd.OnRewardedVideoAdClosed -= GoogleMobileAd_OnRewardedVideoAdClosed;
            GoogleMobileAd.OnRewardedVideoAdLeftApplication -= GoogleMobileAd_OnRewardedVideoAdLeftApplication;

            GlobalSingleton<AnalyticsController>.Instance.SendAdverLoadFailed(_rewardReason, errorCode);
        }

        private void GoogleMobileAd_OnRewardedVideoAdClosed()
        {
            // Closing detaches OnRewarded as well, so a reward event arriving after the close is
            // never paid. The view is not hidden here.
            GoogleMobileAd.OnRewarded -= GoogleMobileAd_OnRewarded;
            GoogleMobileAd.OnRewardedVideoAdClosed -= GoogleMobileAd_OnRewardedVideoAdClosed;
            GoogleMobileAd.OnRewardedVideoAdLeftApplication -= GoogleMobileAd_OnRewardedVideoAdLeftApplication;

            GlobalSingleton<AnalyticsController>.Instance.SendAdverCanceled(_rewardReason, AnalyticsController.AD_CANCELED_CLOSED);
        }

        private void GoogleMobileAd_OnRewardedVideoAdLeftApplication()
        {
            // This ends the flow the same way as closing, but it is reported with the
            // left-application cancel reason.
            GoogleMobileAd.OnRewarded -= GoogleMobileAd_OnRewarded;
            GoogleMobileAd.OnRewardedVideoAdClosed -= GoogleMobileAd_OnRewardedVideoAdClosed;
            GoogleMobileAd.OnRewardedVideoAdLeftApplication -= GoogleMobileAd_OnRewardedVideoAdLeftApplication;

            GlobalSingleton<AnalyticsController>.Instance.SendAdverCanceled(_rewardReason, AnalyticsController.AD_CANCELED_APP_LEFT);
        }

        private void GoogleMobileAd_OnRewarded(string itemId, int quantity)
        {
            // This is the only path that pays. Analytics records the ad as watched, then Reward
            // adds the stored amount and hides the view.
            GoogleMobileAd.OnRewarded -= GoogleMobileAd_OnRewarded;
            GoogleMobileAd.OnRewardedVideoAdClosed -= GoogleMobileAd_OnRewardedVideoAdClosed;
            GoogleMobileAd.OnRewardedVideoAdLeftApplication -= GoogleMobileAd_OnRewardedVideoAdLeftApplication;

            GlobalSingleton<AnalyticsController>.Instance.SendAdverWatched(_rewardReason);
            Reward();
        }

        /// <summary>
        /// Set the reward to player account
        /// </summary>
        private void Reward()
        {
            // This must run before Hide, because Hide resets _reward and _changeMoneyReason.
            Singleton<PlayerController>.Instance.AddMoney(_reward, _changeMoneyReason);
            Hide();
        }

        /// <summary>
        /// Hide the view
        /// </summary>
        public void Hide()
        {
            // Guarded like Show, so the close sound plays only when the view actually changes from
            // visible to hidden.
            if (_isVisible == true)
            {
                _isVisible = false;

                // Removes a pending ad-ready handler left from a Show during which no ad loaded.
                GoogleMobileAd.OnRewardedVideoLoaded -= GoogleMobileAd_OnRewardedVideoLoaded;
                _titleText.text = string.Empty;
                _upperDescriptionText.text = string.Empty;
                _bottomDescriptionText.text = string.Empty;
                _rewardText.text = string.Empty;
                _image.sprite = null;

                // These are reset so that no value from this offer carries into the next Show. The
                // money reason goes back to None.
                _reward = null;
                _changeMoneyReason = PlayerController.MoneyChangeReason.None;
                _rewardReason = string.Empty;

                // Show activates the slider but never deactivates it, so it has to be hidden here.
                _rewardSlider.gameObject.SetActive(false);
                _rewardSliderInfo.text = string.Empty;

                GlobalSingleton<AudioController>.Instance.PlayCloseMenuSound();
                _confirmVideoPanel.gameObject.SetActive(false);
            }
        }
    }
}
