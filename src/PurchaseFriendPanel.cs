/*
 * One selectable friend cell in the purchase grid. Initialize stores the friend prefab, draws the
 * cell from FriendsController.FriendsState and subscribes to the unlock and add events so the cell
 * redraws as that state changes. OnDestroy removes both handlers. Select hands the cell to
 * PurchaseFriendView and enlarges its icon, and UnSelect restores the normal size.
 */
using UnityEngine;
using TMPro;
using System.Numerics;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.RalleVel.RabbitsVsMutants
{
    public class PurchaseFriendPanel : MonoBehaviour
    {
        public Friend FriendPrefab
        {
            get
            {
                return _friendPrefab;
            }
        }

        private Friend _friendPrefab;

        [SerializeField]
        private Sprite _lockedSprite;

        [SerializeField]
        private Button _friendButton;

        [SerializeField]
        private Image _friendImage;

        [SerializeField]
        private Image _adquiredImage;

        private void OnDestroy()
        {
            if (FriendsController.HasInstance)
            {
                FriendsController.Instance.OnFriendUnlocked -= FriendsController_OnFriendUnlocked;
                FriendsController.Instance.OnFriendAdded -= FriendsController_OnFriendAdded;
            }
        }

        public void Initialize(Friend friendPrefab)
        {
            _friendPrefab = friendPrefab;
            SetUnlocked();
            FriendsController.Instance.OnFriendUnlocked += FriendsController_OnFriendUnlocked;
            FriendsController.Instance.OnFriendAdded += FriendsController_OnFriendAdded;
        }

        /// <summary>
        /// Any unlock event redraws the cell, whichever friend it concerns, because SetUnlocked
        /// reads the current state again.
        /// </summary>
        private void FriendsController_OnFriendUnlocked(FriendState friendState)
        {
            SetUnlocked();
        }

        private void FriendsController_OnFriendAdded(FriendState friendState)
        {
            // Friends are matched by Key, not by the state object.
            if (friendState.Friend.Key == _friendPrefab.Key)
            {
                SetUnlocked();
            }
        }

        private void SetUnlocked()
        {
            // FriendsState is keyed by the prefab given to Initialize, so Initialize must run
            // before any redraw.
            if (FriendsController.Instance.FriendsState[_friendPrefab].Unlocked)
            {
                _friendImage.sprite = _friendPrefab.Icon;
                _friendButton.interactable = true;
                _adquiredImage.gameObject.SetActive(FriendsController.Instance.FriendsState[_friendPrefab].Slot > 0);
            }
            else
            {
                // Locked friends show the shared locked sprite and their button cannot be clicked.
                _friendImage.sprite = _lockedSprite;
                _friendButton.interactable = false;
                _adquiredImage.gameObject.SetActive(false);
            }
        }

        public void Select()
        {
            // SelectFriend runs first because it calls UnSelect on the previously selected cell.
            // If that is this same cell, the enlargement set next still applies.
            PurchaseFriendView.Instance.SelectFriend(this);
            _friendImage.transform.localScale = new Vector2(1.2f, 1.2f);
        }

        public void UnSelect()
        {
            _friendImage.transform.localScale = new Vector2(1, 1);
        }
    }
}
