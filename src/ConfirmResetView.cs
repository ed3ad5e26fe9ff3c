/*
 * Shows the reset confirmation panel with the money reward for resetting, then performs the reset
 * and shows what it yielded. Show subscribes to CombatController's level-change event so the
 * reward text follows the current level while the panel is open, and Hide and OnDestroy remove
 * that handler. Reset asks ResetController to perform the reset. Only when that succeeds does it
 * swap the close and reset buttons for the continue button and fill in the treasure area. Continue
 * then loads the game scene.
 */
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.RabbitsVsMutants
{
    public class ConfirmResetView : Singleton<ConfirmResetView>
    {
        [SerializeField]
        private RectTransform _confirmResetPanel;

        [SerializeField]
        private TMP_Text _moneyRewardText;

        [SerializeField]
        private TMP_Text _treasureInfoText;

        [SerializeField]
        private Image _unknownTreasureImage;

        [SerializeField]
        private Button _treasureButton;

        [SerializeField]
        private Image _treasureImage;

        [SerializeField]
        private Button _resetButton;

        [SerializeField]
        private Button _continueButton;

        [SerializeField]
        private Button _closeButton;

        /// <summary>
        /// Treasure returned by the last successful reset, or null; read by ShowTreasureInfo and by
        /// the treasure button's click handler.
        /// </summary>
        private Treasure _treasure;

        private void OnDestroy()
        {
            // Removal is guarded because the controller instance may no longer exist when this
            // view is destroyed.
            if (CombatController.HasInstance)
            {
                CombatController.Instance.OnCurrentLevelChange -= CombatController_OnCurrentLevelChange;
            }
        }

        public void Show()
        {
            _moneyRewardText.text = string.Format("+{0}", ProgressionController.Instance.ResetReward.FormatWithSuffix());
            CombatController.Instance.OnCurrentLevelChange += CombatController_OnCurrentLevelChange;
            _confirmResetPanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// Rebuilds the same text as Show, so the reward shown tracks the current level while the
        /// panel is open.
        /// </summary>
        private void CombatController_OnCurrentLevelChange()
        {
            _moneyRewardText.text = string.Format("+{0}", ProgressionController.Instance.ResetReward.FormatWithSuffix());
        }

        public void Hide()
        {
            _confirmResetPanel.gameObject.SetActive(false);
            CombatController.Instance.OnCurrentLevelChange -= CombatController_OnCurrentLevelChange;
        }

        public void ShowTreasureInfo()
        {
            if (_treasure != null)
            {
                TreasureDetailView.Instance.Show(_treasure);
            }
        }

        public void Reset()
        {
            bool lockedFriends;

            // ResetController.Reset fills _treasure and lockedFriends. When it returns false
            // nothing on the panel changes and the reset button stays available.
            if (ResetController.Instance.Reset(out _treasure, out lockedFriends))
            {
                // After a reset the only way off the panel is Continue, which loads the game
                // scene.
                _closeButton.gameObject.SetActive(false);
                _resetButton.gameObject.SetActive(false);
                _continueButton.gameObject.SetActive(true);
                // The placeholder image is hidden in both outcomes; the treasure button is shown
                // only when a treasure was earned.
                _unknownTreasureImage.gameObject.SetActive(false);

                if (_treasure != null)
                {
                    AudioController.Instance.PlayGetRewardSound();
                    _treasureImage.sprite = _treasure.Icon;

                    _treasureButton.onClick.AddListener(() =>
                    {
                        TreasureDetailView.Instance.Show(_treasure);
                    });

                    _treasureButton.gameObject.SetActive(true);

                    // Rich text: the name in bold on the first line, the effect description on the
                    // second.
                    _treasureInfoText.text = string.Format("<b>{0}</b>\n{1}", _treasure.Name, _treasure.EffectDescription);
                }
                else
                {
                    AudioController.Instance.PlayOpenButtonSound();

                    // A null treasure has two causes, told apart by lockedFriends.
                    if (lockedFriends)
                    {
                        _treasureInfoText.text = "<b>No treasure earned!</b>\nYou must unlock new bunnies!";
                    }
                    else
                    {
                        _treasureInfoText.text = "<b>No treasure earned!</b>\nYou've got all the treasures!";
                    }
                }
            }
        }

        public void Continue()
        {
            AudioController.Instance.PlayOpenButtonSound();
            ScenesManager.Instance.LoadScene(ScenesManager.Scene.GameScene);
        }
    }
}
