/*
 * Singleton upgrade screen. It shows tap level and damage, a purchase-friend button, one
 * UpgradeFriendPanel per placed friend, and two ad-gated power-up buttons. Initialize builds
 * panels for friends already placed, fills all texts, then subscribes to player, friend, power-up
 * and ad events. OnDestroy detaches those events, skipping any controller singleton that no longer
 * exists. _slot is the highest friend slot placed and sets the purchase button's position and
 * price, and it hides the button from slot 4. A power-up button is enabled only when a rewarded
 * video is ready and the power-up is not disabled; pressing it attaches ad handlers for that
 * attempt.
 */
using System;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.RabbitsVsMutants
{
    public class UpgradeView : Singleton<UpgradeView>, IView
    {
        /// <summary>
        /// Friend rows and the purchase button form one column: x stays 0 and y is a row index
        /// times -215. So slot 1 sits at 0, slot 2 at -215 and slot 3 at -430.
        /// </summary>
        private const int FRIENDS_PANELS_LEFT = 0;
        private const int FRIENDS_PANELS_TOP = -215;

        [SerializeField]
        private RectTransform _upgradePanel;
        [SerializeField]
        private RectTransform _friendsPanel;
        [SerializeField]
        private TMP_Text _levelText;
        [SerializeField]
        private TMP_Text _tapDamageText;
        [SerializeField]
        private Button _upgradeTapButton;
        [SerializeField]
        private TMP_Text _upgradeTapCostText;
        [SerializeField]
        private TMP_Text _upgradeTapChangeText;
        [SerializeField]
        private Button _purchaseFriendButton;
        [SerializeField]
        private TMP_Text _purchaseFriendCostText;
        [SerializeField]
        private UpgradeFriendPanel _upgradeFriendPanelPrefab;

        [SerializeField]
        private Button _autoTapButton;
        [SerializeField]
        private TMP_Text _autoTapButtonText;
        [SerializeField]
        private TMP_Text _autoTapDisabledText;
        [SerializeField]
        private TMP_Text _autoTapWaitForAdsText;
        [SerializeField]
        private Button _moneyMultiplyButton;
        [SerializeField]
        private TMP_Text _moneyMultiplyButtonText;
        [SerializeField]
        private TMP_Text _moneyMultiplyDisabledText;
        [SerializeField]
        private TMP_Text _moneyMultiplyWaitForAdsText;

        /// <summary>
        /// Highest friend slot placed so far, 0 when none. It is raised only in AddFriend and picks
        /// the next friend's price and the purchase button's row.
        /// </summary>
        private int _slot;
        /// <summary>
        /// Visibility flag used by SwitchPanel; only Show and Hide change it.
        /// </summary>
        private bool _isVisible;

        /// <summary>
        /// Backing field for CanPurchaseFriend, compared in the setter so the change event fires
        /// only when the value flips.
        /// </summary>
        private bool _canPurchaseFriend;

        // Public methods...

        public bool CanPurchaseFriend
        {
            get { return _canPurchaseFriend; }
            set
            {
                // Repeated money updates that give the same result do not notify listeners; only a
                // true/false flip raises OnCanPurchaseFriendChange.
                if (value != _canPurchaseFriend)
                {
                    _canPurchaseFriend = value;

                    if (OnCanPurchaseFriendChange != null)
                        OnCanPurchaseFriendChange();
                }
            }
        }

        /// <summary>
        /// Decides by the _isVisible flag, not by the panel object's active state.
        /// </summary>
        public void SwitchPanel()
        {
            if (_isVisible)
                Hide();
            else
                Show();
        }

        // Private methods...

        private void OnDestroy()
        {
            // The HasInstance checks keep teardown from reaching Instance on controllers that no
            // longer exist.
            if (PlayerController.HasInstance)
            {
                PlayerController.Instance.OnLevelChange -= PlayerController_OnLevelChange;
                PlayerController.Instance.OnMoneyChange -= PlayerController_OnMoneyChange;
            }

            if (FriendsController.HasInstance)
            {
                FriendsController.Instance.OnFriendAdded -= FriendsController_OnFriendAdded;
                FriendsController.Instance.OnFriendUnlocked -= FriendsController_OnFriendUnlocked;
            }

            if (PowerUpsController.HasInstance)
            {
                PowerUpsController.Instance.OnAutoTapDisabledChange -= PowerUpsController_OnAutoTapDisabledChange;
                PowerUpsController.Instance.OnMoneyMultiplyDisabledChange -= PowerUpsController_OnDoubleMoneyDisabledChange;
                PowerUpsController.Instance.OnAutoTapDisabledTimeLeftChange -= PowerUpsController_OnAutoTapDisabledTimeLeftChange;
                PowerUpsController.Instance.OnMoneyMultiplyDisabledTimeLeftChange -= PowerUpsController_OnDoubleMoneyDisabledTimeLeftChange;
            }

            // These ad events are static, so no instance check is needed. They must still be
            // detached, or they would keep calling into this destroyed view.
            GoogleMobileAd.OnRewardedVideoLoaded -= GoogleMobileAd_OnRewardedVideoLoaded;
            GoogleMobileAd.OnRewardedVideoStarted -= GoogleMobileAd_OnRewardedVideoStarted;
        }

        public void Initialize()
        {
            // Starts with the first friend's price; AddFriend replaces it with the next friend's
            // price as slots fill.
            _purchaseFriendCostText.text = new BigInteger(ProgressionController.Instance.Friend1Price).FormatWithSuffix();
            // The labels use TextMeshPro rich-text size and bold tags, with the power-up's
            // duration formatted on a second line.
            _autoTapButtonText.text = string.Format("<size=48><b>AutoTap</b></size>\n{0}", UIHelper.FormatTime(PowerUpsController.Instance.AutoTapDuration, false));
            _moneyMultiplyButtonText.text = string.Format("<size=68><b>x{0}</b></size>\n{1}", PowerUpsController.Instance.MoneyMultiply, UIHelper.FormatTime(PowerUpsController.Instance.MoneyMultiplyDuration, false));

            // Friends with slot 0 get no panel. Each friend with a slot is added, which also
            // raises _slot and moves the purchase button.
            foreach (var friendState in FriendsController.Instance.FriendsState.Values)
            {
                if (friendState.Slot > 0)
                    AddFriend(friendState);
            }

            // Runs after the panels so _slot already reflects placed friends when purchase
            // affordability is worked out.
            SetLevelValues();
            SetAutoTapButton();
            SetMoneyMultiplyButton();

            // Called last, so a rewarded video that is not ready overrides the enabled state the
            // two button setters just applied.
            CheckAdsState();

            // The subscriptions come after the first draw; OnDestroy removes each of them.
            PlayerController.Instance.OnLevelChange += PlayerController_OnLevelChange;
            PlayerController.Instance.OnMoneyChange += PlayerController_OnMoneyChange;

            FriendsController.Instance.OnFriendAdded += FriendsController_OnFriendAdded;
            FriendsController.Instance.OnFriendUnlocked += FriendsController_OnFriendUnlocked;

            PowerUpsController.Instance.OnAutoTapDisabledChange += PowerUpsController_OnAutoTapDisabledChange;
            PowerUpsController.Instance.OnMoneyMultiplyDisabledChange += PowerUpsController_OnDoubleMoneyDisabledChange;
            PowerUpsController.Instance.OnAutoTapDisabledTimeLeftChange += PowerUpsController_OnAutoTapDisabledTimeLeftChange;
            PowerUpsController.Instance.OnMoneyMultiplyDisabledTimeLeftChange += PowerUpsController_OnDoubleMoneyDisabledTimeLeftChange;

            GoogleMobileAd.OnRewardedVideoLoaded += GoogleMobileAd_OnRewardedVideoLoaded;
            GoogleMobileAd.OnRewardedVideoStarted += GoogleMobileAd_OnRewardedVideoStarted;
        }

        /// <summary>
        /// Both the load and the start of a rewarded video re-run CheckAdsState, so the power-up
        /// buttons follow IsRewardedVideoReady.
        /// </summary>
        private void GoogleMobileAd_OnRewardedVideoStarted()
        {
            CheckAdsState();
        }

        private void GoogleMobileAd_OnRewardedVideoLoaded()
        {
            CheckAdsState();
        }

        /// <summary>
        /// When a video is ready, each power-up button follows its disabled state through its
        /// setter. Otherwise both buttons are disabled and the wait-for-ads label replaces the
        /// disabled-time text.
        /// </summary>
        private void CheckAdsState()
        {
            if (GoogleMobileAd.IsRewardedVideoReady)
            {
                _autoTapWaitForAdsText.gameObject.SetActive(false);
                _moneyMultiplyWaitForAdsText.gameObject.SetActive(false);

                SetAutoTapButton();
                SetMoneyMultiplyButton();
            }
            else
            {
                UIHelper.SetButtonInteractable(_autoTapButton, false, 0.2f, 1);
                _autoTapDisabledText.gameObject.SetActive(false);
                _autoTapWaitForAdsText.gameObject.SetActive(true);

                UIHelper.SetButtonInteractable(_moneyMultiplyButton, false, 0.2f, 1);
                _moneyMultiplyDisabledText.gameObject.SetActive(false);
                _moneyMultiplyWaitForAdsText.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Unlocking a friend can change HasPurchasableFriend, so the values and the purchase
        /// button's state are redrawn.
        /// </summary>
        private void FriendsController_OnFriendUnlocked(FriendState obj)
        {
            SetLevelValues();
        }

        /// <summary>
        /// Any money change, whatever its reason, re-runs affordability for the tap upgrade and
        /// friend purchase buttons.
        /// </summary>
        private void PlayerController_OnMoneyChange(PlayerController.MoneyChangeReason reason, BigInteger money)
        {
            SetInteractableButtons();
        }

        private void PlayerController_OnLevelChange()
        {
            SetLevelValues();
        }

        /// <summary>
        /// A friend placed after Initialize gets its panel here, which can also move, reprice or
        /// hide the purchase button.
        /// </summary>
        private void FriendsController_OnFriendAdded(FriendState friendState)
        {
            AddFriend(friendState);
        }

        /// <summary>
        /// A change in disabled state only updates the button while a video is ready; otherwise the
        /// wait-for-ads state set by CheckAdsState stays.
        /// </summary>
        private void PowerUpsController_OnAutoTapDisabledChange()
        {
            if (GoogleMobileAd.IsRewardedVideoReady)
                SetAutoTapButton();
        }

        private void PowerUpsController_OnDoubleMoneyDisabledChange()
        {
            if (GoogleMobileAd.IsRewardedVideoReady)
                SetMoneyMultiplyButton();
        }

        /// <summary>
        /// The time left is cast to int before formatting, which drops the fraction; for example,
        /// 12.9 becomes 12.
        /// </summary>
        private void PowerUpsController_OnAutoTapDisabledTimeLeftChange()
        {
            _autoTapDisabledText.text = UIHelper.FormatTime((int)PowerUpsController.Instance.AutoTapDisabledTimeLeft, true);
        }

        private void PowerUpsController_OnDoubleMoneyDisabledTimeLeftChange()
        {
            _moneyMultiplyDisabledText.text = UIHelper.FormatTime((int)PowerUpsController.Instance.MoneyMultiplyDisabledTimeLeft, true);
        }

        /// <summary>
        /// While AutoTapDisabled is true, the button is made non-interactable and the disabled-time
        /// text is shown. Otherwise the button is enabled and that text is hidden.
        /// </summary>
        private void SetAutoTapButton()
        {
            if (PowerUpsController.Instance.AutoTapDisabled)
            {
                UIHelper.SetButtonInteractable(_autoTapButton, false, 0.2f, 1);
                _autoTapDisabledText.gameObject.SetActive(true);
            }
            else
            {
                UIHelper.SetButtonInteractable(_autoTapButton, true, 0.2f, 1);
                _autoTapDisabledText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same pattern as SetAutoTapButton, driven by MoneyMultiplyDisabled and the money-multiply
        /// widgets.
        /// </summary>
        private void SetMoneyMultiplyButton()
        {
            if (PowerUpsController.Instance.MoneyMultiplyDisabled)
            {
                UIHelper.SetButtonInteractable(_moneyMultiplyButton, false, 0.2f, 1);
                _moneyMultiplyDisabledText.gameObject.SetActive(true);
            }
            else
            {
                UIHelper.SetButtonInteractable(_moneyMultiplyButton, true, 0.2f, 1);
                _moneyMultiplyDisabledText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The tap upgrade is affordable when Money &gt;= TapUpgradeCost. The friend price is
        /// chosen by _slot: 0 uses Friend1Price, 1 uses Friend2Price, up to 3 using Friend4Price.
        /// At 4 the purchase button is left alone because AddFriend has already hidden it.
        /// </summary>
        private void SetInteractableButtons()
        {
            UIHelper.SetButtonInteractable(_upgradeTapButton, (PlayerController.Instance.Money >= ProgressionController.Instance.TapUpgradeCost), 0.5f, 2);

            if (_slot < 4)
            {
                switch (_slot)
                {
                    case 0:
                        // Buying also needs a friend still available. For example, money 500
                        // against price 300 with no purchasable friend leaves CanPurchaseFriend
                        // false and the button disabled.
                        CanPurchaseFriend = (PlayerController.Instance.Money >= ProgressionController.Instance.Friend1Price) && FriendsController.Instance.HasPurchasableFriend();
                        UIHelper.SetButtonInteractable(_purchaseFriendButton, _canPurchaseFriend, 0.5f, 1);
                        break;
                    case 1:
                        CanPurchaseFriend = (PlayerController.Instance.Money >= ProgressionController.Instance.Friend2Price) && FriendsController.Instance.HasPurchasableFriend();
                        UIHelper.SetButtonInteractable(_purchaseFriendButton, _canPurchaseFriend, 0.5f, 1);
                        break;
                    case 2:
                        CanPurchaseFriend = (PlayerController.Instance.Money >= ProgressionController.Instance.Friend3Price) && FriendsController.Instance.HasPurchasableFriend();
                        UIHelper.SetButtonInteractable(_purchaseFriendButton, _canPurchaseFriend, 0.5f, 1);
                        break;
                    case 3:
                        CanPurchaseFriend = (PlayerController.Instance.Money >= ProgressionController.Instance.Friend4Price) && FriendsController.Instance.HasPurchasableFriend();
                        UIHelper.SetButtonInteractable(_purchaseFriendButton, _canPurchaseFriend, 0.5f, 1);
                        break;
                }
            }
        }

        /// <summary>
        /// Gain is NextLevelTapDamage minus TapDamage; for example, 40 and 25 show "+15 dpt" after
        /// FormatWithSuffix.
        /// </summary>
        private void SetLevelValues()
        {
            _levelText.text = PlayerController.Instance.Level.ToString();
            _tapDamageText.text = ProgressionController.Instance.TapDamage.FormatWithSuffix();

            _upgradeTapCostText.text = ProgressionController.Instance.TapUpgradeCost.FormatWithSuffix();
            _upgradeTapChangeText.text = string.Format("+{0} dpt", (ProgressionController.Instance.NextLevelTapDamage - ProgressionController.Instance.TapDamage).FormatWithSuffix());

            // Ends by re-checking the buttons because the tap upgrade cost has just changed.
            SetInteractableButtons();
        }

        /// <summary>
        /// Only the panel object and the flag change. The handlers stay subscribed while the panel
        /// is hidden, so its texts are kept current.
        /// </summary>
        public void Show()
        {
            _upgradePanel.gameObject.SetActive(true);

            _isVisible = true;
        }

        public void Hide()
        {
            _upgradePanel.gameObject.SetActive(false);

            _isVisible = false;
        }    

        /// <summary>
        /// Each friend gets its own row under _friendsPanel, placed by slot; slot 3, for example,
        /// lands at y (3 - 1) * -215 = -430.
        /// </summary>
        private void AddFriend(FriendState friendState)
        {
            var upgradeFriendPanel = Instantiate<UpgradeFriendPanel>(_upgradeFriendPanelPrefab, _friendsPanel);
            upgradeFriendPanel.GetComponent<RectTransform>().anchoredPosition = new UnityEngine.Vector2(FRIENDS_PANELS_LEFT, (friendState.Slot - 1) * FRIENDS_PANELS_TOP);

            // The panel draws its own texts and subscribes to events here, after it has been
            // positioned.
            upgradeFriendPanel.Initialize(friendState);

            // Only a slot higher than any seen so far moves the purchase button. Friends added out
            // of order, for example slot 2 then slot 1, leave _slot at 2.
            if (friendState.Slot > _slot)
            {
                _slot = friendState.Slot;

                if (_slot < 4)
                {
                    // The button takes the row after the last friend. With _slot 2 it sits at y 2
                    // * -215 = -430, where slot 3's panel will go.
                    _purchaseFriendButton.GetComponent<RectTransform>().anchoredPosition = new UnityEngine.Vector2(FRIENDS_PANELS_LEFT, _slot * FRIENDS_PANELS_TOP);

                    // Here _slot is between 1 and 3, having just been raised above 0, so each case
                    // shows and checks the price of friend _slot + 1.
                    switch (_slot)
                    {
                        case 1:
                            _purchaseFriendCostText.text = new BigInteger(ProgressionController.Instance.Friend2Price).FormatWithSuffix();

                            CanPurchaseFriend = (PlayerController.Instance.Money >= ProgressionController.Instance.Friend2Price) && FriendsController.Instance.HasPurchasableFriend();
                            UIHelper.SetButtonInteractable(_purchaseFriendButton, _canPurchaseFriend, 0.5f, 1);
                            break;
                        case 2:
                            _purchaseFriendCostText.text = new BigInteger(ProgressionController.Instance.Friend3Price).FormatWithSuffix();

                            CanPurchaseFriend = (PlayerController.Instance.Money >= ProgressionController.Instance.Friend3Price) && FriendsController.Instance.HasPurchasableFriend();
                            UIHelper.SetButtonInteractable(_purchaseFriendButton, _canPurchaseFriend, 0.5f, 1);
                            break;
                        case 3:
                            _purchaseFriendCostText.text = new BigInteger(ProgressionController.Instance.Friend4Price).FormatWithSuffix();

                            CanPurchaseFriend = (PlayerController.Instance.Money >= ProgressionController.Instance.Friend4Price) && FriendsController.Instance.HasPurchasableFriend();
                            UIHelper.SetButtonInteractable(_purchaseFriendButton, _canPurchaseFriend, 0.5f, 1);
                            break;
                    }
                }
                else
                {
                    // From slot 4 on, the purchase button is hidden; nothing in this class shows
                    // it again.
                    _purchaseFriendButton.gameObject.SetActive(false);
                }
            }
        }

        // Button listeners...
        
        public void UpgradeTap()
        {
            // On success the level is logged and the purchase sound plays; a failure only logs.
            if (PlayerController.Instance.UpgradeTap())
            {
                Debug.Log("Tap level " + PlayerController.Instance.Level);

                GlobalSingleton<AudioController>.Instance.PlayPurchaseSound();
            }
            else
            {
                Debug.Log("Tap level up fail");
            }
        }

        public void PurchaseFriend()
        {
            // Only opens PurchaseFriendView; the friend is bought there.
            PurchaseFriendView.Instance.Show();
        }

        /// <summary>
        /// Handlers are added before the ad is shown, so no callback is missed. Start and
        /// load-failure handlers detach each other, as do close, leave and reward. Each pair
        /// removes itself on whichever outcome comes first; a load failure removes all of them.
        /// </summary>
        public void BeginAutoTap()
        {
            GoogleMobileAd.OnRewardedVideoStarted += GoogleMobileAd_OnRewardedVideoStarted_AutoTap;
            GoogleMobileAd.OnRewardedVideoAdFailedToLoad += GoogleMobileAd_OnRewardedVideoAdFailedToLoad_AutoTap;
            GoogleMobileAd.OnRewardedVideoAdClosed += GoogleMobileAd_OnRewardedVideoAdClosed_AutoTap;
            GoogleMobileAd.OnRewardedVideoAdLeftApplication += GoogleMobileAd_OnRewardedVideoAdLeftApplication_AutoTap;
            GoogleMobileAd.OnRewarded += GoogleMobileAd_OnRewarded_AutoTap;

            AdsController.Instance.ShowRewardedVideoAd();
        }

        /// <summary>
        /// Once the video has started, the load-failure handler is no longer needed. The close,
        /// leave and reward handlers stay until the ad ends.
        /// </summary>
        private void GoogleMobileAd_OnRewardedVideoStarted_AutoTap()
        {
            GoogleMobileAd.OnRewardedVideoStarted -= GoogleMobileAd_OnRewardedVideoStarted_AutoTap;
            GoogleMobileAd.OnRewardedVideoAdFailedToLoad -= GoogleMobileAd_OnRewardedVideoAdFailedToLoad_AutoTap;

            GlobalSingleton<AnalyticsController>.Instance.SendAdverStart(AnalyticsController.AD_REWARD_AUTOTAP);
        }

        /// <summary>
        /// A load failure ends the attempt, so every handler of it is removed.
        /// </summary>
        private void GoogleMobileAd_OnRewardedVideoAdFailedToLoad_AutoTap(int errorCode)
        {
            GoogleMobileAd.OnRewardedVideoStarted -= GoogleMobileAd_OnRewardedVideoStarted_AutoTap;
            GoogleMobileAd.OnRewardedVideoAdFailedToLoad -= GoogleMobileAd_OnRewardedVideoAdFailedToLoad_AutoTap;
            GoogleMobileAd.OnRewarded -= GoogleMobileAd_OnRewarded_AutoTap;
            GoogleMobileAd.OnRewardedVideoAdClosed -= GoogleMobileAd_OnRewardedVideoAdClosed_AutoTap;
            GoogleMobileAd.OnRewardedVideoAdLeftApplication -= GoogleMobileAd_OnRewardedVideoAdLeftApplication_AutoTap;

            GlobalSingleton<AnalyticsController>.Instance.SendAdverLoadFailed(AnalyticsController.AD_REWARD_AUTOTAP, errorCode);
        }

        /// <summary>
        /// A close counts as a cancel. Removing the reward handler means any OnRewarded raised
        /// after the close no longer starts AutoTap.
        /// </summary>
        private void GoogleMobileAd_OnRewardedVideoAdClosed_AutoTap()
        {
            GoogleMobileAd.OnRewarded -= GoogleMobileAd_OnRewarded_AutoTap;
            GoogleMobileAd.OnRewardedVideoAdClosed -= GoogleMobileAd_OnRewardedVideoAdClosed_AutoTap;
            GoogleMobileAd.OnRewardedVideoAdLeftApplication -= GoogleMobileAd_OnRewardedVideoAdLeftApplication_AutoTap;

            GlobalSingleton<AnalyticsController>.Instance.SendAdverCanceled(AnalyticsController.AD_REWARD_AUTOTAP, AnalyticsController.AD_CANCELED_CLOSED);
        }

        /// <summary>
        /// Leaving the app is logged as a cancel with its own reason and ends the attempt the same
        /// way a close does.
        /// </summary>
        private void GoogleMobileAd_OnRewardedVideoAdLeftApplication_AutoTap()
        {
            GoogleMobileAd.OnRewarded -= GoogleMobileAd_OnRewarded_AutoTap;
            GoogleMobileAd.OnRewardedVideoAdClosed -= GoogleMobileAd_OnRewardedVideoAdClosed_AutoTap;
            GoogleMobileAd.OnRewardedVideoAdLeftApplication -= GoogleMobileAd_OnRewardedVideoAdLeftApplication_AutoTap;

            GlobalSingleton<AnalyticsController>.Instance.SendAdverCanceled(AnalyticsController.AD_REWARD_AUTOTAP, AnalyticsController.AD_CANCELED_APP_LEFT);
        }

        /// <summary>
        /// Removing the close and leave handlers here means a close raised after the reward is not
        /// logged as a cancel.
        /// </summary>
        private void GoogleMobileAd_OnRewarded_AutoTap(string itemId, int quantity)
        {
            GoogleMobileAd.OnRewarded -= GoogleMobileAd_OnRewarded_AutoTap;
            GoogleMobileAd.OnRewardedVideoAdClosed -= GoogleMobileAd_OnRewardedVideoAdClosed_AutoTap;
            GoogleMobileAd.OnRewardedVideoAdLeftApplication -= GoogleMobileAd_OnRewardedVideoAdLeftApplication_AutoTap;

            GlobalSingleton<AnalyticsController>.Instance.SendAdverWatched(AnalyticsController.AD_REWARD_AUTOTAP);

            // AutoTap starts only on the reward callback; a start or a close alone grants nothing.
            PowerUpsController.Instance.BeginAutoTap();
        }

        /// <summary>
        /// Same handler flow as BeginAutoTap but with its own set of handlers, so the two power-up
        /// attempts never share subscriptions.
        /// </summary>
        public void BeginMoneyMultiply()
        {
            GoogleMobileAd.OnRewardedVideoStarted += GoogleMobileAd_OnRewardedVideoStarted_MoneyMultiply;
            GoogleMobileAd.OnRewardedVideoAdFailedToLoad += GoogleMobileAd_OnRewardedVideoAdFailedToLoad_MoneyMultiply;
            GoogleMobileAd.OnRewardedVideoAdClosed += GoogleMobileAd_OnRewardedVideoAdClosed_MoneyMultiply;
            GoogleMobileAd.OnRewardedVideoAdLeftApplication += GoogleMobileAd_OnRewardedVideoAdLeftApplication_MoneyMultiply;
            GoogleMobileAd.OnRewarded += GoogleMobileAd_OnRewarded_MoneyMultiply;

            AdsController.Instance.ShowRewardedVideoAd();
        }

        /// <summary>
        /// The video has started, so the load-failure path for money multiply is detached; the
        /// end-of-ad handlers stay attached.
        /// </summary>
        private void GoogleMobileAd_OnRewardedVideoStarted_MoneyMultiply()
        {
            GoogleMobileAd.OnRewardedVideoStarted -= GoogleMobileAd_OnRewardedVideoStarted_MoneyMultiply;
            GoogleMobileAd.OnRewardedVideoAdFailedToLoad -= GoogleMobileAd_OnRewardedVideoAdFailedToLoad_MoneyMultiply;

            GlobalSingleton<AnalyticsController>.Instance.SendAdverStart(AnalyticsController.AD_REWARD_ENEMY_MONEY_MULTIPLY);
        }

        /// <summary>
        /// A load failure ends the money-multiply attempt, so all five of its handlers are removed
        /// before the failure and its error code are logged.
        /// </summary>
        private void GoogleMobileAd_OnRewardedVideoAdFailedToLoad_MoneyMultiply(int errorCode)
        {
            GoogleMobileAd.OnRewardedVideoStarted -= GoogleMobileAd_OnRewardedVideoStarted_MoneyMultiply;
            GoogleMobileAd.OnRewardedVideoAdFailedToLoad -= GoogleMobileAd_OnRewardedVideoAdFailedToLoad_MoneyMultiply;
            GoogleMobileAd.OnRewarded -= GoogleMobileAd_OnRewarded_MoneyMultiply;
            GoogleMobileAd.OnRewardedVideoAdClosed -= GoogleMobileAd_OnRewardedVideoAdClosed_MoneyMultiply;
            GoogleMobileAd.OnRewardedVideoAdLeftApplication -= GoogleMobileAd_OnRewardedVideoAdLeftApplication_MoneyMultiply;

            GlobalSingleton<AnalyticsController>.Instance.SendAdverLoadFailed(AnalyticsController.AD_REWARD_ENEMY_MONEY_MULTIPLY, errorCode);
        }

        /// <summary>
        /// A close is logged as a cancel. With the reward handler removed, a later OnRewarded does
        /// not start the money multiplier.
        /// </summary>
        private void GoogleMobileAd_OnRewardedVideoAdClosed_MoneyMultiply()
        {
            GoogleMobileAd.OnRewarded -= GoogleMobileAd_OnRewarded_MoneyMultiply;
            GoogleMobileAd.OnRewardedVideoAdClosed -= GoogleMobileAd_OnRewardedVideoAdClosed_MoneyMultiply;
            GoogleMobileAd.OnRewardedVideoAdLeftApplication -= GoogleMobileAd_OnRewardedVideoAdLeftApplication_MoneyMultiply;

            GlobalSingleton<AnalyticsController>.Instance.SendAdverCanceled(AnalyticsController.AD_REWARD_ENEMY_MONEY_MULTIPLY, AnalyticsController.AD_CANCELED_CLOSED);
        }

        /// <summary>
        /// Leaving the app is a cancel with its own reason, detaching the same three end-of-ad
        /// handlers as a close.
        /// </summary>
        private void GoogleMobileAd_OnRewardedVideoAdLeftApplication_MoneyMultiply()
        {
            GoogleMobileAd.OnRewarded -= GoogleMobileAd_OnRewarded_MoneyMultiply;
            GoogleMobileAd.OnRewardedVideoAdClosed -= GoogleMobileAd_OnRewardedVideoAdClosed_MoneyMultiply;
            GoogleMobileAd.OnRewardedVideoAdLeftApplication -= GoogleMobileAd_OnRewardedVideoAdLeftApplication_MoneyMultiply;

            GlobalSingleton<AnalyticsController>.Instance.SendAdverCanceled(AnalyticsController.AD_REWARD_ENEMY_MONEY_MULTIPLY, AnalyticsController.AD_CANCELED_APP_LEFT);
        }

        /// <summary>
        /// Removing the close and leave handlers first means a close after the reward is not logged
        /// as a cancel. The multiplier starts only here.
        /// </summary>
        private void GoogleMobileAd_OnRewarded_MoneyMultiply(string itemId, int quantity)
        {
            GoogleMobileAd.OnRewarded -= GoogleMobileAd_OnRewarded_MoneyMultiply;
            GoogleMobileAd.OnRewardedVideoAdClosed -= GoogleMobileAd_OnRewardedVideoAdClosed_MoneyMultiply;
            GoogleMobileAd.OnRewardedVideoAdLeftApplication -= GoogleMobileAd_OnRewardedVideoAdLeftApplication_MoneyMultiply;

            GlobalSingleton<AnalyticsController>.Instance.SendAdverWatched(AnalyticsController.AD_REWARD_ENEMY_MONEY_MULTIPLY);

            PowerUpsController.Instance.BeginMoneyMultiply();
        }

        // Events...

        public event Action OnCanPurchaseFriendChange;
    }
}
