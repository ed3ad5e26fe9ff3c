/*
 * Drives one friend's upgrade row. Initialize stores the friend state, fills in the icon and name,
 * and draws level, damage, upgrade cost and next-level gain. It then subscribes to the
 * friend-upgrade and money-change events. A friend-upgrade event redraws the whole row, but only
 * when the upgraded friend has this panel's slot. A money change only re-checks whether the
 * upgrade button can be pressed. The slot number, 1 to 4, picks which set of per-friend
 * ProgressionController values is read; any other slot leaves the damage, cost and gain texts and
 * the button untouched.
 */
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.RabbitsVsMutants
{
    public class UpgradeFriendPanel : MonoBehaviour
    {
        /// <summary>
        /// Set by Initialize, and every handler reads its Slot, so no handler or button press may
        /// run before Initialize.
        /// </summary>
        private FriendState _friendState;

        [SerializeField]
        private Image _friendImage;
        [SerializeField]
        private TMP_Text _nameText;
        [SerializeField]
        private TMP_Text _levelText;
        [SerializeField]
        private TMP_Text _dpsText;
        [SerializeField]
        private Button _upgradeButton;
        [SerializeField]
        private TMP_Text _upgradeCostText;
        [SerializeField]
        private TMP_Text _upgradeChangeText;

        /// <summary>
        /// Call once after the panel is instantiated; each call adds another subscription to both
        /// events.
        /// </summary>
        public void Initialize(FriendState friendState)
        {
            _friendState = friendState;

            // Keeps the icon's proportions whatever shape the image rect has.
            _friendImage.preserveAspect = true;
            _friendImage.sprite = friendState.Friend.Icon;
            _nameText.text = friendState.Friend.Name;
            
            SetLevelValues();

            // Friend-upgrade events carry the upgraded friend's state, which the handler compares
            // by slot.
            FriendsController.Instance.OnFriendUpgrade += FriendsController_OnFriendUpgrade;

            PlayerController.Instance.OnMoneyChange += PlayerController_OnMoneyChange;
        }

        // Private methods...

        private void PlayerController_OnMoneyChange(PlayerController.MoneyChangeReason reason, BigInteger money)
        {
            SetUpgradeButtonInteractable();
        }

        /// <summary>
        /// Upgrade events are raised for every friend, so the slot check stops other friends'
        /// upgrades from redrawing this row.
        /// </summary>
        private void FriendsController_OnFriendUpgrade(FriendState friendState)
        {
            if (friendState.Slot == _friendState.Slot)
                SetLevelValues();
        }

        /// <summary>
        /// The button is interactable when Money &gt;= the slot's upgrade cost. For example, money
        /// 120 against cost 100 enables it, and 80 disables it. The same 0.5f and 2 arguments are
        /// used in SetLevelValues.
        /// </summary>
        private void SetUpgradeButtonInteractable()
        {
            switch (_friendState.Slot)
            {
                case 1:
                    UIHelper.SetButtonInteractable(_upgradeButton, (PlayerController.Instance.Money >= ProgressionController.Instance.Friend1UpgradeCost), 0.5f, 2);
                    break;
                case 2:
                    UIHelper.SetButtonInteractable(_upgradeButton, (PlayerController.Instance.Money >= ProgressionController.Instance.Friend2UpgradeCost), 0.5f, 2);
                    break;
                case 3:
                    UIHelper.SetButtonInteractable(_upgradeButton, (PlayerController.Instance.Money >= ProgressionController.Instance.Friend3UpgradeCost), 0.5f, 2);
                    break;
                case 4:
                    UIHelper.SetButtonInteractable(_upgradeButton, (PlayerController.Instance.Money >= ProgressionController.Instance.Friend4UpgradeCost), 0.5f, 2);
                    break;
            }
        }

        private void SetLevelValues()
        {
            _levelText.text = _friendState.Level.ToString();

            // Each case reads the damage, next-level damage and upgrade cost that belong to this
            // slot from ProgressionController.
            switch (_friendState.Slot)
            {
                case 1:
                    _dpsText.text = ProgressionController.Instance.Friend1Damage.FormatWithSuffix();
                    _upgradeCostText.text = ProgressionController.Instance.Friend1UpgradeCost.FormatWithSuffix();
                    // The gain is next-level damage minus current damage, passed through
                    // FormatWithSuffix. For example, damage 100 with next-level damage 150 shows
                    // "+50 dps".
                    _upgradeChangeText.text = string.Format("+{0} dps", (ProgressionController.Instance.Friend1NextLevelDamage - ProgressionController.Instance.Friend1Damage).FormatWithSuffix());
                    // The button is re-checked here too because the upgrade cost just changed with
                    // the level.
                    UIHelper.SetButtonInteractable(_upgradeButton, (PlayerController.Instance.Money >= ProgressionController.Instance.Friend1UpgradeCost), 0.5f, 2);
                    break;
                case 2:
                    _dpsText.text = ProgressionController.Instance.Friend2Damage.FormatWithSuffix();
                    _upgradeCostText.text = ProgressionController.Instance.Friend2UpgradeCost.FormatWithSuffix();
                    _upgradeChangeText.text = string.Format("+{0} dps", (ProgressionController.Instance.Friend2NextLevelDamage - ProgressionController.Instance.Friend2Damage).FormatWithSuffix());
                    UIHelper.SetButtonInteractable(_upgradeButton, (PlayerController.Instance.Money >= ProgressionController.Instance.Friend2UpgradeCost), 0.5f, 2);
                    break;
                case 3:
                    _dpsText.text = ProgressionController.Instance.Friend3Damage.FormatWithSuffix();
                    _upgradeCostText.text = ProgressionController.Instance.Friend3UpgradeCost.FormatWithSuffix();
                    _upgradeChangeText.text = string.Format("+{0} dps", (ProgressionController.Instance.Friend3NextLevelDamage - ProgressionController.Instance.Friend3Damage).FormatWithSuffix());
                    UIHelper.SetButtonInteractable(_upgradeButton, (PlayerController.Instance.Money >= ProgressionController.Instance.Friend3UpgradeCost), 0.5f, 2);
                    break;
                case 4:
                    _dpsText.text = ProgressionController.Instance.Friend4Damage.FormatWithSuffix();
                    _upgradeCostText.text = ProgressionController.Instance.Friend4UpgradeCost.FormatWithSuffix();
                    _upgradeChangeText.text = string.Format("+{0} dps", (ProgressionController.Instance.Friend4NextLevelDamage - ProgressionController.Instance.Friend4Damage).FormatWithSuffix());
                    UIHelper.SetButtonInteractable(_upgradeButton, (PlayerController.Instance.Money >= ProgressionController.Instance.Friend4UpgradeCost), 0.5f, 2);
                    break;
            }
        }

        // Button listeners...

        public void Upgrade()
        {
            // UpgradeFriend returns whether the upgrade went through; on false nothing happens.
            // The row texts are not redrawn here, only through the OnFriendUpgrade handler.
            if (FriendsController.Instance.UpgradeFriend(_friendState.Slot))
            {
                GlobalSingleton<AudioController>.Instance.PlayPurchaseSound();

                // Re-checks the button against current money and the current cost after the
                // purchase.
                SetUpgradeButtonInteractable();
            }
        }
    }
}
