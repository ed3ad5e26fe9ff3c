/*
 * Shows a scrolling two-row grid of friends to buy, the details of the selected friend, and the
 * price of the next friend purchase. Initialize creates one PurchaseFriendPanel per entry in
 * FriendsController.FriendsState, sizes the content, and picks the price from how many friends
 * already hold a slot. The OnFriendAdded handler moves the price to the next tier after each
 * purchase. Show resets the scroll, selects the first unlocked friend not yet added, and opens the
 * panel. Cells call SelectFriend, which keeps the single selected cell in _selectedFriendPanel for
 * the treasure buttons and PurchaseSelectedFriend.
 */
using System.Collections.Generic;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.RabbitsVsMutants
{
    public class PurchaseFriendView : Singleton<PurchaseFriendView>
    {
        /// <summary>
        /// Cell size and gap in pixels; columns are CELL_SIZE + CELL_SPACING apart.
        /// </summary>
        private const int CELL_SIZE = 250;
        private const int CELL_SPACING = 60;

        [SerializeField]
        private RectTransform _purchaseFriendPanel;

        [SerializeField]
        private Image _selectedFriendImage;

        [SerializeField]
        private TMP_Text _selectedFriendName;

        [SerializeField]
        private TMP_Text _selectedFriendDescription;

        [SerializeField]
        private Button _purchaseFriendButton;

        [SerializeField]
        private TMP_Text _purchaseFriendCostText;

        [SerializeField]
        private TMP_Text _adquiredFriendText;

        [SerializeField]
        private ScrollRect _purchaseFriendsScrollRect;

        [SerializeField]
        private Image _purchaseFriendsScrollRectLeftArrow;

        [SerializeField]
        private Image _purchaseFriendsScrollRectRightArrow;

        [SerializeField]
        private RectTransform _purchaseFriendsContent;

        [SerializeField]
        private Button _treasure1Button;

        [SerializeField]
        private Button _treasure2Button;

        [SerializeField]
        private Button _treasure3Button;

        [SerializeField]
        private Image _treasure1Image;

        [SerializeField]
        private Image _treasure2Image;

        [SerializeField]
        private Image _treasure3Image;

        [SerializeField]
        private PurchaseFriendPanel _friendPanelPrefab;

        /// <summary>
        /// The currently selected cell. It is null until a first selection and is set only through
        /// SelectFriend.
        /// </summary>
        private PurchaseFriendPanel _selectedFriendPanel;

        private void OnDestroy()
        {
            if (FriendsController.HasInstance)
            {
                FriendsController.Instance.OnFriendAdded -= FriendsController_OnFriendAdded;
            }
        }

        public void Initialize()
        {
            // Starts at 1 and gains one per friend already in a slot, so it ends as the number of
            // the next purchase, e.g. two owned friends give 3 and Friend3Price.
            int index = 1;

            foreach (KeyValuePair<Friend, FriendState> friend in FriendsController.Instance.FriendsState)
            {
                PurchaseFriendPanel friendPanel = Instantiate(_friendPanelPrefab, _purchaseFriendsContent);
                friendPanel.Initialize(friend.Key);

                if (friend.Value.Slot > 0)
                {
                    index++;
                }

                // The grid has two rows, so the column count is count/2 rounded up. 7 friends give
                // 4 columns and a width of 310 × 4 - 60 = 1180. The value depends only on the
                // total count, so every pass sets the same width.
                float width = (CELL_SIZE + CELL_SPACING) * Mathf.CeilToInt(FriendsController.Instance.FriendsState.Count / 2f) - CELL_SPACING;
                _purchaseFriendsContent.sizeDelta = new Vector2(width, _purchaseFriendsContent.sizeDelta.y);
            }

            // Added once, after the loop, so OnDestroy's single removal drops it.
            FriendsController.Instance.OnFriendAdded += FriendsController_OnFriendAdded;

            // Counts above 4 match no case and leave the cost text as it was.
            switch (index)
            {
                case 1:
                    _purchaseFriendCostText.text = new BigInteger(ProgressionController.Instance.Friend1Price).FormatWithSuffix();
                    break;

                case 2:
                    _purchaseFriendCostText.text = new BigInteger(ProgressionController.Instance.Friend2Price).FormatWithSuffix();
                    break;

                case 3:
                    _purchaseFriendCostText.text = new BigInteger(ProgressionController.Instance.Friend3Price).FormatWithSuffix();
                    break;

                case 4:
                    _purchaseFriendCostText.text = new BigInteger(ProgressionController.Instance.Friend4Price).FormatWithSuffix();
                    break;
            }
        }

        private void FriendsController_OnFriendAdded(FriendState friendState)
        {
            // The slot just filled sets the next price: slot 1 shows Friend2Price, slot 2
            // Friend3Price, slot 3 Friend4Price. Any other slot value leaves the text unchanged.
            switch (friendState.Slot)
            {
                case 1:
                    _purchaseFriendCostText.text = new BigInteger(ProgressionController.Instance.Friend2Price).FormatWithSuffix();
                    break;

                case 2:
                    _purchaseFriendCostText.text = new BigInteger(ProgressionController.Instance.Friend3Price).FormatWithSuffix();
                    break;

                case 3:
                    _purchaseFriendCostText.text = new BigInteger(ProgressionController.Instance.Friend4Price).FormatWithSuffix();
                    break;
            }
        }

        public void Show()
        {
            // A zero normalizedPosition scrolls to the left end, and the arrows are then computed
            // for that position.
            _purchaseFriendsScrollRect.normalizedPosition = Vector2.zero;
            SetScrollRectArrows();

            // Inactive cells are included. The first unlocked friend without a slot, in child
            // order, gets selected; if none qualifies, the previous selection and its details
            // stay.
            PurchaseFriendPanel[] friendsPanel = _purchaseFriendsContent.GetComponentsInChildren<PurchaseFriendPanel>(true);

            for (int i = 0; i < friendsPanel.Length; i++)
            {
                FriendState fs = FriendsController.Instance.FriendsState[friendsPanel[i].FriendPrefab];

                if (fs.Unlocked && fs.Slot == 0)
                {
                    friendsPanel[i].Select();
                    break;
                }
            }

            AudioController.Instance.PlayOpenButtonSound();
            _purchaseFriendPanel.gameObject.SetActive(true);
        }

        public void Hide()
        {
            AudioController.Instance.PlayCloseButtonSound();

            _purchaseFriendPanel.gameObject.SetActive(false);
        }

        public void SelectFriend(PurchaseFriendPanel friendPanel)
        {
            AudioController.Instance.PlaySelectButtonSound();

            if (_selectedFriendPanel != null)
            {
                _selectedFriendPanel.UnSelect();
            }

            _selectedFriendPanel = friendPanel;

            // Card sprite, name and description come from the friend prefab, not from its state.
            _selectedFriendImage.sprite = friendPanel.FriendPrefab.CardSprite;
            _selectedFriendName.text = friendPanel.FriendPrefab.Name;
            _selectedFriendDescription.text = friendPanel.FriendPrefab.Description;

            FriendState friendState = FriendsController.Instance.FriendsState[friendPanel.FriendPrefab];

            // An owned friend shows the acquired text in place of the purchase button.
            if (friendState.Slot > 0)
            {
                _purchaseFriendButton.gameObject.SetActive(false);
                _adquiredFriendText.gameObject.SetActive(true);
            }
            else
            {
                _purchaseFriendButton.gameObject.SetActive(true);
                _adquiredFriendText.gameObject.SetActive(false);
            }

            // Each treasure button is visible only when the friend's state holds that treasure.
            if (friendState.HasTreasure1)
            {
                _treasure1Image.sprite = friendPanel.FriendPrefab.Treasure1.Icon;
                _treasure1Button.gameObject.SetActive(true);
            }
            else
            {
                _treasure1Button.gameObject.SetActive(false);
            }

            if (friendState.HasTreasure2)
            {
                _treasure2Image.sprite = friendPanel.FriendPrefab.Treasure2.Icon;
                _treasure2Button.gameObject.SetActive(true);
            }
            else
            {
                _treasure2Button.gameObject.SetActive(false);
            }

            if (friendState.HasTreasure3)
            {
                _treasure3Image.sprite = friendPanel.FriendPrefab.Treasure3.Icon;
                _treasure3Button.gameObject.SetActive(true);
            }
            else
            {
                _treasure3Button.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Reads the selected cell, so it relies on a selection made earlier by Show or by a cell
        /// click.
        /// </summary>
        public void ShowTreasure1Detail()
        {
            TreasureDetailView.Instance.Show(_selectedFriendPanel.FriendPrefab.Treasure1);
        }

        public void ShowTreasure2Detail()
        {
            TreasureDetailView.Instance.Show(_selectedFriendPanel.FriendPrefab.Treasure2);
        }

        public void ShowTreasure3Detail()
        {
            TreasureDetailView.Instance.Show(_selectedFriendPanel.FriendPrefab.Treasure3);
        }

        public void PurchaseSelectedFriend()
        {
            // The view closes only when FriendsController reports the purchase succeeded. On
            // failure it stays open with the same selection.
            if (FriendsController.Instance.PurchaseFriend(_selectedFriendPanel.FriendPrefab))
            {
                Hide();
            }
        }

        public void SetScrollRectArrows()
        {
            // Horizontal form of the scroll check: content no wider than the viewport disables
            // scrolling and hides both arrows.
            if (_purchaseFriendsContent.rect.width <= _purchaseFriendsScrollRect.viewport.rect.width)
            {
                _purchaseFriendsScrollRect.enabled = false;
                _purchaseFriendsScrollRectLeftArrow.gameObject.SetActive(false);
                _purchaseFriendsScrollRectRightArrow.gameObject.SetActive(false);
            }
            else
            {
                _purchaseFriendsScrollRect.enabled = true;
                // The left arrow shows while the grid is not at the left end, and the right arrow
                // while it is not at the right end.
                _purchaseFriendsScrollRectLeftArrow.gameObject.SetActive(_purchaseFriendsScrollRect.horizontalNormalizedPosition > 0);
                _purchaseFriendsScrollRectRightArrow.gameObject.SetActive(_purchaseFriendsScrollRect.horizontalNormalizedPosition < 1);
            }
        }
    }
}
