/*
 * Displays one mission row in one of three states: a locked panel for missions beyond the next
 * one, a ready button for the next mission once its level is reached, and the normal panel for the
 * next mission not yet reached or, with a completed mark, for past missions. Initialize picks the
 * state from NextMissionIndex and CurrentLevel and subscribes to MissionsController events that
 * move the row forward. The locked panel and ready button are destroyed once they can no longer be
 * shown. CompleteMission, on success, marks the row done and opens the matching reward popup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.RabbitsVsMutants
{
	public class MissionPanel : MonoBehaviour
	{
		[SerializeField]
		private RectTransform _missionPanel;
		[SerializeField]
		private RectTransform _missionLockedPanel;
		[SerializeField]
		private Button _missionReadyButton;
		[SerializeField]
		private TMP_Text _missionNameText;
		[SerializeField]
		private TMP_Text _missionDescriptionText;
		[SerializeField]
		private Image _missionCompletedImage;
		[SerializeField]
		private Image _missionRewardImage;
		[SerializeField]
		private TMP_Text _missionRewardText;
		[SerializeField]
		private TMP_Text _missionReadyNameText;
		[SerializeField]
		private TMP_Text _missionReadyDescriptionText;
		[SerializeField]
		private Image _missionReadyRewardImage;
		[SerializeField]
		private TMP_Text _missionReadyRewardText;
		[SerializeField]
		private TMP_Text _missionLockedNameText;
		[SerializeField]
		private TMP_Text _missionLockedDescriptionText;
		[SerializeField]
		private Image _missionLockedRewardImage;
		[SerializeField]
		private Sprite _moneyRewardIcon;
		[SerializeField]
		private Sprite _friendRewardIcon;
		private Mission _mission;
		/// <summary>
		/// Position in the mission list, compared with NextMissionIndex to choose the state.
		/// </summary>
		private int _missionIndex;

		public void Initialize(Mission mission, int missionIndex)
		{
			_mission = mission;
			_missionIndex = missionIndex;

			// With NextMissionIndex 3: index 2 is complete; index 3 shows the ready button if
			// CurrentLevel is at least its Level, else the normal panel while waiting for
			// OnMissionReady; index 4 is locked and waits for completions.
			if (_missionIndex < MissionsController.Instance.NextMissionIndex)
			{
				SetMissionPanel(true);
			}
			else if (_missionIndex == MissionsController.Instance.NextMissionIndex)
			{
				if (CombatController.Instance.CurrentLevel < _mission.Level)
				{
					SetMissionPanel(false);
					MissionsController.Instance.OnMissionReady += MissionsController_OnMissionReady;
				}
				else
				{
					SetMissionReadyButton();
				}
			}
			else
			{
				SetMissionLockedPanel();
				MissionsController.Instance.OnMissionComplete += MissionsController_OnMissionComplete;
			}
		}

		

		private void MissionsController_OnMissionReady(Mission mission)
		{
			Debug.Log("Mission ready?");
			// Every row receives the event whatever mission it names, so only a reference match
			// with this row's mission moves it to the ready state; the handler then unsubscribes.
			if (mission == _mission)
			{
				SetMissionReadyButton();
				MissionsController.Instance.OnMissionReady -= MissionsController_OnMissionReady;
			}
		}
		
		private void MissionsController_OnMissionComplete(Mission mission)
		{
			// Rechecks position against the updated NextMissionIndex; a row still further ahead,
			// such as index 5 when the next index moves from 3 to 4, matches neither branch and
			// stays subscribed.
			if (_missionIndex < MissionsController.Instance.NextMissionIndex)
			{
				SetMissionPanel(true);
				MissionsController.Instance.OnMissionComplete -= MissionsController_OnMissionComplete;
			}
			else if (_missionIndex == MissionsController.Instance.NextMissionIndex)
			{
				if (CombatController.Instance.CurrentLevel < _mission.Level)
				{
					SetMissionPanel(false);
					MissionsController.Instance.OnMissionReady += MissionsController_OnMissionReady;
				}
				else
				{
					SetMissionReadyButton();
				}

				MissionsController.Instance.OnMissionComplete -= MissionsController_OnMissionComplete;
			}
		}

		/// <summary>
		/// Shows the normal panel, with the completed mark when completed is true. The locked panel
		/// is destroyed in both cases, the ready button only when completed, since an uncompleted
		/// next mission may still need it.
		/// </summary>
		private void SetMissionPanel(bool completed)
		{
			_missionNameText.text = _mission.Name;
			_missionDescriptionText.text = string.Format("Reach level {0}.", _mission.Level);

			switch (_mission.Reward.Type)
			{
				case Reward.RewardType.Money:
					_missionRewardImage.sprite = _moneyRewardIcon;
					_missionRewardText.text = _mission.GetMoneyReward().FormatWithSuffix();
					break;

				case Reward.RewardType.Friend:
					_missionRewardImage.sprite = _friendRewardIcon;
					_missionRewardText.text = _mission.GetFriendReward().ShortName;
					break;
			}

			_missionRewardImage.preserveAspect = true;
			_missionCompletedImage.gameObject.SetActive(completed);

			Debug.Log("Activate mission " + _mission.Name);
			_missionPanel.gameObject.SetActive(true);

			if (_missionLockedPanel != null)
			{
				Destroy(_missionLockedPanel.gameObject);
				_missionLockedPanel = null;
			}

			if (completed && _missionReadyButton != null)
			{
				Destroy(_missionReadyButton.gameObject);
				_missionReadyButton = null;
			}
		}

		private void SetMissionReadyButton()
		{
			_missionReadyNameText.text = _mission.Name;
			_missionReadyDescriptionText.text = string.Format("Reach level {0}.", _mission.Level);

			switch (_mission.Reward.Type)
			{
				case Reward.RewardType.Money:
					_missionReadyRewardImage.sprite = _moneyRewardIcon;
					_missionReadyRewardText.text = _mission.GetMoneyReward().FormatWithSuffix();
					break;

				case Reward.RewardType.Friend:
					_missionReadyRewardImage.sprite = _friendRewardIcon;
					_missionReadyRewardText.text = _mission.GetFriendReward().ShortName;
					break;
			}

			_missionReadyRewardImage.preserveAspect = true;

			_missionPanel.gameObject.SetActive(false);
			_missionReadyButton.gameObject.SetActive(true);

			if (_missionLockedPanel != null)
			{
				Destroy(_missionLockedPanel.gameObject);
				_missionLockedPanel = null;
			}
		}

		/// <summary>
		/// Locked rows show the reward icon but no reward amount or friend name.
		/// </summary>
		private void SetMissionLockedPanel()
		{
			_missionLockedNameText.text = _mission.Name;
			_missionLockedDescriptionText.text = string.Format("Reach level {0}.", _mission.Level);

			switch (_mission.Reward.Type)
			{
				case Reward.RewardType.Money:
					_missionLockedRewardImage.sprite = _moneyRewardIcon;
					break;

				case Reward.RewardType.Friend:
					_missionLockedRewardImage.sprite = _friendRewardIcon;
					break;
			}

			_missionLockedRewardImage.preserveAspect = true;

			_missionLockedPanel.gameObject.SetActive(true);
		}

		/// <summary>
		/// Complete reports whether the mission was accepted; only then is the row marked done,
		/// which destroys its ready button, and the popup for the reward type shown.
		/// </summary>
		public void CompleteMission()
		{
			if (MissionsController.Instance.Complete(_mission))
			{
				SetMissionPanel(true);
				switch (_mission.Reward.Type)
				{
					case Reward.RewardType.Money:
						MissionMoneyRewardView.Instance.Show(_mission.GetMoneyReward());
						break;

					case Reward.RewardType.Friend:
						MissionFriendRewardView.Instance.Show(_mission.GetFriendReward());
						break;
				}
			}
		}
	}
}
