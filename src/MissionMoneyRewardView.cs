/*
 * Shows a popup for money won from a mission, with the amount formatted by FormatWithSuffix and a
 * chest that opens onto a fixed opened-chest sprite; Hide closes the popup and clears the text.
 */
using System.Numerics;
using TMPro;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
	public class MissionMoneyRewardView : Singleton<MissionMoneyRewardView>
	{
		[SerializeField]
		private RectTransform _missionRewardPanel;
		[SerializeField]
		private TMP_Text _rewardText;
		[SerializeField]
		private MissionChestEffect _chestEffect;
		[SerializeField]
		private Sprite _openedChestSprite;

		public void Show(BigInteger moneyReward)
		{
			_rewardText.text = moneyReward.FormatWithSuffix();
			GlobalSingleton<AudioController>.Instance.PlayGetRewardSound();
			_missionRewardPanel.gameObject.SetActive(true);

			_chestEffect.Play(_openedChestSprite);
		}

		public void Hide()
		{
			GlobalSingleton<AudioController>.Instance.PlayCloseMenuSound();
			_missionRewardPanel.gameObject.SetActive(false);
			_rewardText.text = string.Empty;
		}
	}
}
