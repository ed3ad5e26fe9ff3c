/*
 * Shows a popup for a friend won from a mission: sets the name, plays a sound, activates the panel
 * and opens the chest to reveal the friend's card sprite; Hide closes the popup and clears the
 * name.
 */
using TMPro;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
	public class MissionFriendRewardView : Singleton<MissionFriendRewardView>
	{
		[SerializeField]
		private RectTransform _missionRewardPanel;
		[SerializeField]
		private TMP_Text _friendNameText;
		[SerializeField]
		private MissionChestEffect _chestEffect;

		public void Show(Friend friendReward)
		{
			_friendNameText.text = friendReward.Name;
			GlobalSingleton<AudioController>.Instance.PlayGetRewardSound();

			_missionRewardPanel.gameObject.SetActive(true);

			_chestEffect.Play(friendReward.CardSprite);
		}

		public void Hide()
		{
			GlobalSingleton<AudioController>.Instance.PlayCloseMenuSound();
			_missionRewardPanel.gameObject.SetActive(false);
			_friendNameText.text = string.Empty;
		}
	}
}
