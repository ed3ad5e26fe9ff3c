/*
 * One row of the treasures list: a friend's icon, an acquired marker, and up to three treasure
 * buttons that open TreasureDetailView. TreasuresView creates it and calls Initialize with the
 * friend, its state and a row colour. When the friend has no slot yet, the row listens to
 * FriendsController.OnFriendAdded. When that friend is added it turns the marker on and removes
 * its own handler. OnDestroy also removes the handler, which covers a friend that was never added.
 */
using UnityEngine;
using TMPro;
using System.Numerics;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.RalleVel.RabbitsVsMutants
{
    public class FriendTreasuresPanel : MonoBehaviour
    {
        [SerializeField]
        private Image _friendImage;

        [SerializeField]
        private Image _adquiredImage;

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

        /// <summary>
        /// Kept so the ShowTreasureNDetail methods can open this friend's treasures and the event
        /// handler can match its state.
        /// </summary>
        private Friend _friendModel;
        private FriendState _friendState;

        private void OnDestroy()
        {
            if (FriendsController.HasInstance)
            {
                FriendsController.Instance.OnFriendAdded -= FriendsController_OnFriendAdded;
            }
        }

        public void Initialize(Friend friendModel, FriendState friendState, Color backgroundColor)
        {
            _friendModel = friendModel;
            _friendState = friendState;

            // The panel's own Image takes the alternating row colour chosen by the caller.
            GetComponent<Image>().color = backgroundColor;

            _friendImage.sprite = friendModel.Icon;

            // A slot above zero marks the friend as already added, so only a friend without one
            // waits for the added event.
            if (friendState.Slot > 0)
            {
                _adquiredImage.gameObject.SetActive(true);
            }
            else
            {
                _adquiredImage.gameObject.SetActive(false);
                FriendsController.Instance.OnFriendAdded += FriendsController_OnFriendAdded;
            }

            // Treasure flags are read only here, so the three buttons reflect the state at the
            // moment Initialize runs.
            if (friendState.HasTreasure1)
            {
                _treasure1Image.sprite = friendModel.Treasure1.Icon;
                _treasure1Button.gameObject.SetActive(true);
            }
            else
            {
                _treasure1Button.gameObject.SetActive(false);
            }

            if (friendState.HasTreasure2)
            {
                _treasure2Image.sprite = friendModel.Treasure2.Icon;
                _treasure2Button.gameObject.SetActive(true);
            }
            else
            {
                _treasure2Button.gameObject.SetActive(false);
            }

            if (friendState.HasTreasure3)
            {
                _treasure3Image.sprite = friendModel.Treasure3.Icon;
                _treasure3Button.gameObject.SetActive(true);
            }
            else
            {
                _treasure3Button.gameObject.SetActive(false);
            }
        }

        private void FriendsController_OnFriendAdded(FriendState friendState)
        {
            // Every added friend raises this event, so only the state given to Initialize switches
            // this row's marker on.
            if (friendState == _friendState)
            {
                FriendsController.Instance.OnFriendAdded -= FriendsController_OnFriendAdded;
                _adquiredImage.gameObject.SetActive(true);
            }
        }

        public void ShowTreasure1Detail()
        {
            TreasureDetailView.Instance.Show(_friendModel.Treasure1);
        }

        public void ShowTreasure2Detail()
        {
            TreasureDetailView.Instance.Show(_friendModel.Treasure2);
        }

        public void ShowTreasure3Detail()
        {
            TreasureDetailView.Instance.Show(_friendModel.Treasure3);
        }
    }
}
