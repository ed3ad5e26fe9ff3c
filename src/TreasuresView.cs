/*
 * Lists the treasures of each unlocked friend as stacked rows, and holds the button that opens the
 * reset confirmation. Initialize builds one FriendTreasuresPanel per unlocked friend, then listens
 * for new unlocks and appends a row at the end for each. _friendIndex serves as the running row
 * count for position, colour and content height. SetResetButton shows either the level needed to
 * reset or the reset label, and keeps a handler on ResetController.OnCanResetChange while
 * resetting is unavailable. Reset opens ConfirmResetView.
 */
using System.Collections.Generic;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.RabbitsVsMutants
{
    public class TreasuresView : Singleton<TreasuresView>, IView
    {
        /// <summary>
        /// Left offset keeps the int default of 0. Each row sits 265 units below the previous one.
        /// </summary>
        private int FRIEND_TREASURES_PANEL_LEFT;
        private int FRIEND_TREASURES_PANEL_TOP = -265;
        /// <summary>
        /// Rows alternate between these two shades by index.
        /// </summary>
        private Color EVEN_COLOR = new Color(0.38f, 0.24f, 0.18f);
        private Color ODD_COLOR = new Color(0.33f, 0.19f, 0.13f);

        [SerializeField]
        private RectTransform _treasuresPanel;

        [SerializeField]
        private Button _resetButton;

        [SerializeField]
        private TMP_Text _resetButtonText;

        [SerializeField]
        private ScrollRect _friendsTreasuresScrollRect;

        [SerializeField]
        private Image _friendsTreasuresScrollRectUpperArrow;

        [SerializeField]
        private Image _friendsTreasuresScrollRectBottomArrow;

        [SerializeField]
        private RectTransform _friendsTreasuresContent;

        [SerializeField]
        private FriendTreasuresPanel _friendTreasuresPanelPrefab;

        /// <summary>
        /// Number of rows created so far. Initialize and the unlock handler share it, so new rows
        /// continue the same sequence.
        /// </summary>
        private int _friendIndex = 0;
        private bool _isVisible;

        private void OnDestroy()
        {
            if (FriendsController.HasInstance)
            {
                FriendsController.Instance.OnFriendUnlocked -= FriendsController_OnFriendUnlocked;
            }

            if (ResetController.HasInstance)
            {
                ResetController.Instance.OnCanResetChange -= ResetController_OnCanResetChange;
            }
        }

        public void Initialize()
        {
            foreach (KeyValuePair<Friend, FriendState> friend in FriendsController.Instance.FriendsState)
            {
                if (friend.Value.Unlocked)
                {
                    FriendTreasuresPanel friendTreasuresPanel = Instantiate(_friendTreasuresPanelPrefab, _friendsTreasuresContent);
                    // Row i is placed at y = i × -265, e.g. the row at index 2 sits at -530, and
                    // even indices take EVEN_COLOR.
                    friendTreasuresPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(FRIEND_TREASURES_PANEL_LEFT, _friendIndex * FRIEND_TREASURES_PANEL_TOP);
                    friendTreasuresPanel.Initialize(friend.Key, friend.Value, _friendIndex % 2 == 0 ? EVEN_COLOR : ODD_COLOR);
                    _friendIndex++;
                }
            }

            // Content height is 265 per row, e.g. 3 rows give 795.
            _friendsTreasuresContent.sizeDelta = new Vector2(_friendsTreasuresContent.sizeDelta.x, -FRIEND_TREASURES_PANEL_TOP * _friendIndex);

            // Subscribed after the initial loop; later unlocks append one row each through the
            // handler.
            FriendsController.Instance.OnFriendUnlocked += FriendsController_OnFriendUnlocked;
            SetResetButton();
        }

        private void FriendsController_OnFriendUnlocked(FriendState friendState)
        {
            // Only a state that is now unlocked gets a row, and the content height is recomputed
            // after each addition.
            if (friendState.Unlocked)
            {
                FriendTreasuresPanel friendTreasuresPanel = Instantiate(_friendTreasuresPanelPrefab, _friendsTreasuresContent);
                friendTreasuresPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(FRIEND_TREASURES_PANEL_LEFT, _friendIndex * FRIEND_TREASURES_PANEL_TOP);
                friendTreasuresPanel.Initialize(friendState.Friend, friendState, _friendIndex % 2 == 0 ? EVEN_COLOR : ODD_COLOR);
                _friendIndex++;
                _friendsTreasuresContent.sizeDelta = new Vector2(_friendsTreasuresContent.sizeDelta.x, -FRIEND_TREASURES_PANEL_TOP * _friendIndex);
            }
        }

        private void ResetController_OnCanResetChange()
        {
            SetResetButton();
        }

        public void Show()
        {
            // (0, 1) is the top-left, so the list opens at its first row.
            _friendsTreasuresScrollRect.normalizedPosition = new Vector2(0, 1);
            SetScrollRectArrows();

            _treasuresPanel.gameObject.SetActive(true);
            _isVisible = true;
        }

        public void Hide()
        {
            _treasuresPanel.gameObject.SetActive(false);
            _isVisible = false;
        }

        public void SetScrollRectArrows()
        {
            if (_friendsTreasuresContent.rect.height <= _friendsTreasuresScrollRect.viewport.rect.height)
            {
                _friendsTreasuresScrollRect.enabled = false;
                _friendsTreasuresScrollRectUpperArrow.gameObject.SetActive(false);
                _friendsTreasuresScrollRectBottomArrow.gameObject.SetActive(false);
            }
            else
            {
                _friendsTreasuresScrollRect.enabled = true;
                _friendsTreasuresScrollRectUpperArrow.gameObject.SetActive(_friendsTreasuresScrollRect.verticalNormalizedPosition < 1);
                _friendsTreasuresScrollRectBottomArrow.gameObject.SetActive(_friendsTreasuresScrollRect.verticalNormalizedPosition > 0);
            }
        }

        private void SetResetButton()
        {
            if (ResetController.Instance.CanReset)
            {
                _resetButtonText.text = "Travel to\nthe past";
                UIHelper.SetButtonInteractable(_resetButton, true);
                // Once resetting is possible the handler is removed, since the button no longer
                // needs to change.
                ResetController.Instance.OnCanResetChange -= ResetController_OnCanResetChange;
            }
            else
            {
                // The label shows ResetController.ResetLevel, and the text object is activated.
                _resetButtonText.text = string.Format("Unlock at\nLevel {0}", ResetController.Instance.ResetLevel);
                UIHelper.SetButtonInteractable(_resetButton, false);
                _resetButtonText.gameObject.SetActive(true);
                // The handler calls SetResetButton again each time CanReset changes.
                ResetController.Instance.OnCanResetChange += ResetController_OnCanResetChange;
            }
        }

        public void Reset()
        {
            ConfirmResetView.Instance.Show();
        }
    }
}
