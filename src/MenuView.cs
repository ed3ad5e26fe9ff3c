/*
 * Runs a slide-in menu that hosts one of three views (upgrades, missions, treasures) chosen by
 * three tab buttons, and shows warning icons on those buttons. Each Switch method either closes
 * the menu when its view is already up, or calls Show. Show hides the previous view, reverts the
 * previous button, shows the new view and slides the panel in if needed. Hide slides the panel
 * out, and CloseAnimation_OnEnd hides the view only once that slide ends. Each button's open and
 * close animations report their start, so a new one stops whichever is still running for that
 * button. Warning icons follow MissionsController, UpgradeView and ResetController events
 * subscribed in Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.RabbitsVsMutants
{
	public class MenuView : Singleton<MenuView>
	{
		[SerializeField]
		private CanvasGroup _menuPanel;
		[SerializeField]
		private Vector3 _openPosition;
		[SerializeField]
		private Vector3 _closePosition;
		[SerializeField]
		private MoveToEasingAnimation _openAnimation;
		[SerializeField]
		private MoveToEasingAnimation _closeAnimation;
		[SerializeField]
		private Image _missionsButtonImage;
		[SerializeField]
		private Image _missionsButtonSelectedImage;
		[SerializeField]
		private Image _missionsWarningImage;
		[SerializeField]
		private MoveToEasingAnimation _missionsButtonOpenAnimation;
		[SerializeField]
		private MoveToEasingAnimation _missionsButtonCloseAnimation;
		[SerializeField]
		private Image _upgradesButtonImage;
		[SerializeField]
		private Image _upgradesButtonSelectedImage;
		[SerializeField]
		private Image _upgradesWarningImage;
		[SerializeField]
		private MoveToEasingAnimation _upgradesButtonOpenAnimation;
		[SerializeField]
		private MoveToEasingAnimation _upgradesButtonCloseAnimation;
		[SerializeField]
		private Image _treasuresButtonImage;
		[SerializeField]
		private Image _treasuresButtonSelectedImage;
		[SerializeField]
		private Image _treasuresWarningImage;
		[SerializeField]
		private MoveToEasingAnimation _treasuresButtonOpenAnimation;
		[SerializeField]
		private MoveToEasingAnimation _treasuresButtonCloseAnimation;
		/// <summary>
		/// View now hosted; it stays set while the panel slides out and is only cleared in
		/// CloseAnimation_OnEnd, so the button handlers still treat it as current during that
		/// slide.
		/// </summary>
		private IView _currentPanel;
		/// <summary>
		/// Close animation and images of the button whose view was last opened; Show and Hide use
		/// them to return that button to its normal look.
		/// </summary>
		private MoveToEasingAnimation _currentCloseButtonAnimation;
		/// <summary>
		/// Animation now running on the missions button, open or close, or null when none is
		/// playing; the two fields below do the same for their buttons.
		/// </summary>
		private MoveToEasingAnimation _currentMissionsButtonAnimation;
		private MoveToEasingAnimation _currentUpgradesButtonAnimation;
		private MoveToEasingAnimation _currentTreasuresButtonAnimation;
		private Image _currentButtonImage;
		private Image _currentButtonSelectedImage;
		/// <summary>
		/// True from Show until Hide is called; the panel itself stays active through the close
		/// slide, so this flag, not the panel's active state, tells whether the menu is open.
		/// </summary>
		private bool _isVisible;

		/// <summary>
		/// Undoes the subscriptions made in Start; the reset handler is only removed if a
		/// ResetController instance still exists.
		/// </summary>
		protected virtual void OnDestroy()
		{
			_openAnimation.OnEnd -= OpenAnimation_OnEnd;
			_closeAnimation.OnEnd -= CloseAnimation_OnEnd;

			if (_missionsButtonOpenAnimation != null)
			{
				_missionsButtonOpenAnimation.OnStart -= MissionsButtonAnimation_OnStart;
				_missionsButtonOpenAnimation.OnEnd -= MissionsButtonAnimation_OnEnd;
			}

			if (_missionsButtonCloseAnimation != null)
			{
				_missionsButtonCloseAnimation.OnStart -= MissionsButtonAnimation_OnStart;
				_missionsButtonCloseAnimation.OnEnd -= MissionsButtonAnimation_OnEnd;
			}

			if (_upgradesButtonOpenAnimation != null)
			{
				_upgradesButtonOpenAnimation.OnStart -= UpgradesButtonAnimation_OnStart;
				_upgradesButtonOpenAnimation.OnEnd -= UpgradesButtonAnimation_OnEnd;
			}

			if (_upgradesButtonCloseAnimation != null)
			{
				_upgradesButtonCloseAnimation.OnStart -= UpgradesButtonAnimation_OnStart;
				_upgradesButtonCloseAnimation.OnEnd -= UpgradesButtonAnimation_OnEnd;
			}

			if (_treasuresButtonOpenAnimation != null)
			{
				_treasuresButtonOpenAnimation.OnStart -= TreasuresButtonAnimation_OnStart;
				_treasuresButtonOpenAnimation.OnEnd -= TreasuresButtonAnimation_OnEnd;
			}

			if (_treasuresButtonCloseAnimation != null)
			{
				_treasuresButtonCloseAnimation.OnStart -= TreasuresButtonAnimation_OnStart;
				_treasuresButtonCloseAnimation.OnEnd -= TreasuresButtonAnimation_OnEnd;
			}

			if (ResetController.HasInstance)
				ResetController.Instance.OnCanResetChange -= ResetController_OnCanResetChange;
		}

		protected virtual void Start()
		{
			_openAnimation.OnEnd += OpenAnimation_OnEnd;
			_closeAnimation.OnEnd += CloseAnimation_OnEnd;

			_missionsButtonOpenAnimation.OnStart += MissionsButtonAnimation_OnStart;
			_missionsButtonOpenAnimation.OnEnd += MissionsButtonAnimation_OnEnd;
			_missionsButtonCloseAnimation.OnStart += MissionsButtonAnimation_OnStart;
			_missionsButtonCloseAnimation.OnEnd += MissionsButtonAnimation_OnEnd;

			_upgradesButtonOpenAnimation.OnStart += UpgradesButtonAnimation_OnStart;
			_upgradesButtonOpenAnimation.OnEnd += UpgradesButtonAnimation_OnEnd;
			_upgradesButtonCloseAnimation.OnStart += UpgradesButtonAnimation_OnStart;
			_upgradesButtonCloseAnimation.OnEnd += UpgradesButtonAnimation_OnEnd;

			_treasuresButtonOpenAnimation.OnStart += TreasuresButtonAnimation_OnStart;
			_treasuresButtonOpenAnimation.OnEnd += TreasuresButtonAnimation_OnEnd;
			_treasuresButtonCloseAnimation.OnStart += TreasuresButtonAnimation_OnStart;
			_treasuresButtonCloseAnimation.OnEnd += TreasuresButtonAnimation_OnEnd;

			// Shows the missions icon at start when the next mission's required level is already
			// reached, for example Level 5 with CurrentLevel 7; later missions raise the icon
			// through OnMissionReady.
			if (MissionsController.Instance.Missions[MissionsController.Instance.NextMissionIndex].Level <= CombatController.Instance.CurrentLevel)
				ShowMissionsWarningIcon();

			MissionsController.Instance.OnMissionReady += MissionsController_OnMissionReady;

			if (UpgradeView.Instance.CanPurchaseFriend)
				ShowUpgradesWarningIcon();

			UpgradeView.Instance.OnCanPurchaseFriendChange += UpgradeView_OnCanPurchaseFriendChange;

			// The reset subscription is only made while resetting is not yet possible, and its
			// handler removes itself on the first notification.
			if (ResetController.Instance.CanReset)
				ShowTreasuresWarningIcon();
			else
				ResetController.Instance.OnCanResetChange += ResetController_OnCanResetChange;
		}

		private void MissionsController_OnMissionReady(Mission obj)
		{
			ShowMissionsWarningIcon();
		}

		private void UpgradeView_OnCanPurchaseFriendChange()
		{
			if (UpgradeView.Instance.CanPurchaseFriend)
				ShowUpgradesWarningIcon();
			else
				HideUpgradesWarningIcon();
		}

		/// <summary>
		/// One-shot handler: unsubscribes first, then shows the icon only if CanReset is now true.
		/// </summary>
		private void ResetController_OnCanResetChange()
		{
			ResetController.Instance.OnCanResetChange -= ResetController_OnCanResetChange;

			if (ResetController.Instance.CanReset)
				ShowTreasuresWarningIcon();
		}

		/// <summary>
		/// Stops any animation still running on this button before recording the new one, so an
		/// open and a close on the same button never play together.
		/// </summary>
		private void MissionsButtonAnimation_OnStart(IEffectable animation)
		{
			if (_currentMissionsButtonAnimation != null)
				_currentMissionsButtonAnimation.Stop();

			_currentMissionsButtonAnimation = (MoveToEasingAnimation)animation;
		}

		/// <summary>
		/// Clears the record so the next start on this button has nothing to stop.
		/// </summary>
		private void MissionsButtonAnimation_OnEnd(IEffectable animation)
		{
			_currentMissionsButtonAnimation = null;
		}

		private void UpgradesButtonAnimation_OnStart(IEffectable animation)
		{
			if (_currentUpgradesButtonAnimation != null)
				_currentUpgradesButtonAnimation.Stop();

			_currentUpgradesButtonAnimation = (MoveToEasingAnimation)animation;
		}

		private void UpgradesButtonAnimation_OnEnd(IEffectable animation)
		{
			_currentUpgradesButtonAnimation = null;
		}

		private void TreasuresButtonAnimation_OnStart(IEffectable animation)
		{
			if (_currentTreasuresButtonAnimation != null)
				_currentTreasuresButtonAnimation.Stop();

			_currentTreasuresButtonAnimation = (MoveToEasingAnimation)animation;
		}

		private void TreasuresButtonAnimation_OnEnd(IEffectable animation)
		{
			_currentTreasuresButtonAnimation = null;
		}

		/// <summary>
		/// Toggles the upgrades view: a second press while it is open hides the menu. Show must run
		/// before the current-button fields are reassigned, because Show reverts and plays the
		/// close animation of the previously recorded button; reassigning first would revert the
		/// upgrades button just selected. The missions and treasures versions below keep the same
		/// order.
		/// </summary>
		public void SwitchUpgradeView()
		{
			if (_isVisible && _currentPanel == UpgradeView.Instance)
			{
				Hide();
			}
			else
			{
				Show(UpgradeView.Instance);
				HideUpgradesWarningIcon();

				_upgradesButtonSelectedImage.gameObject.SetActive(true);
				_upgradesButtonImage.gameObject.SetActive(false);

				_upgradesButtonOpenAnimation.Play();

				_currentCloseButtonAnimation = _upgradesButtonCloseAnimation;
				_currentButtonImage = _upgradesButtonImage;
				_currentButtonSelectedImage = _upgradesButtonSelectedImage;
			}
		}

		public void SwitchMissionsView()
		{
			if (_isVisible && _currentPanel == MissionsView.Instance)
			{
				Hide();
			}
			else
			{
				Show(MissionsView.Instance);

				HideMissionsWarningIcon();

				_missionsButtonSelectedImage.gameObject.SetActive(true);
				_missionsButtonImage.gameObject.SetActive(false);

				_missionsButtonOpenAnimation.Play();

				_currentCloseButtonAnimation = _missionsButtonCloseAnimation;
				_currentButtonImage = _missionsButtonImage;
				_currentButtonSelectedImage = _missionsButtonSelectedImage;
			}
		}

		public void SwitchTreasuresView()
		{
			if (_isVisible && _currentPanel == TreasuresView.Instance)
			{
				Hide();
			}
			else
			{
				Show(TreasuresView.Instance);
				HideTreasuresWarningIcon();

				_treasuresButtonSelectedImage.gameObject.SetActive(true);
				_treasuresButtonImage.gameObject.SetActive(false);

				_treasuresButtonOpenAnimation.Play();

				_currentCloseButtonAnimation = _treasuresButtonCloseAnimation;
				_currentButtonImage = _treasuresButtonImage;
				_currentButtonSelectedImage = _treasuresButtonSelectedImage;
			}
		}

		/// <summary>
		/// Press feedback: while held, the button shows the opposite of its state, so a tab whose
		/// view is current looks unselected and any other tab looks selected.
		/// </summary>
		public void UpgradesButtonDown()
		{
			if (_currentPanel == UpgradeView.Instance)
			{
				_upgradesButtonSelectedImage.gameObject.SetActive(false);
				_upgradesButtonImage.gameObject.SetActive(true);
			}
			else
			{
				_upgradesButtonSelectedImage.gameObject.SetActive(true);
				_upgradesButtonImage.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// On release the selected image shows only if this button's view is the current one; the
		/// missions and treasures buttons below use the same pairing.
		/// </summary>
		public void UpgradesButtonUp()
		{
			if (_currentPanel == UpgradeView.Instance)
			{
				_upgradesButtonSelectedImage.gameObject.SetActive(true);
				_upgradesButtonImage.gameObject.SetActive(false);
			}
			else
			{
				_upgradesButtonSelectedImage.gameObject.SetActive(false);
				_upgradesButtonImage.gameObject.SetActive(true);
			}
		}

		public void MissionsButtonDown()
		{
			if (_currentPanel == MissionsView.Instance)
			{
				_missionsButtonSelectedImage.gameObject.SetActive(false);
				_missionsButtonImage.gameObject.SetActive(true);
			}
			else
			{
				_missionsButtonSelectedImage.gameObject.SetActive(true);
				_missionsButtonImage.gameObject.SetActive(false);
			}
		}

		public void MissionsButtonUp()
		{
			if (_currentPanel == MissionsView.Instance)
			{
				_missionsButtonSelectedImage.gameObject.SetActive(true);
				_missionsButtonImage.gameObject.SetActive(false);
			}
			else
			{
				_missionsButtonSelectedImage.gameObject.SetActive(false);
				_missionsButtonImage.gameObject.SetActive(true);
			}
		}

		public void TreasuresButtonDown()
		{
			if (_currentPanel == TreasuresView.Instance)
			{
				_treasuresButtonSelectedImage.gameObject.SetActive(false);
				_treasuresButtonImage.gameObject.SetActive(true);
			}
			else
			{
				_treasuresButtonSelectedImage.gameObject.SetActive(true);
				_treasuresButtonImage.gameObject.SetActive(false);
			}
		}

		public void TreasuresButtonUp()
		{
			if (_currentPanel == TreasuresView.Instance)
			{
				_treasuresButtonSelectedImage.gameObject.SetActive(true);
				_treasuresButtonImage.gameObject.SetActive(false);
			}
			else
			{
				_treasuresButtonSelectedImage.gameObject.SetActive(false);
				_treasuresButtonImage.gameObject.SetActive(true);
			}
		}

		private void ShowMissionsWarningIcon()
		{
			_missionsWarningImage.gameObject.SetActive(true);
		}

		private void HideMissionsWarningIcon()
		{
			_missionsWarningImage.gameObject.SetActive(false);
		}

		private void ShowUpgradesWarningIcon()
		{
			_upgradesWarningImage.gameObject.SetActive(true);
		}

		private void HideUpgradesWarningIcon()
		{
			_upgradesWarningImage.gameObject.SetActive(false);
		}

		private void ShowTreasuresWarningIcon()
		{
			_treasuresWarningImage.gameObject.SetActive(true);
		}

		public void HideTreasuresWarningIcon()
		{
			_treasuresWarningImage.gameObject.SetActive(false);
		}

		/// <summary>
		/// Swaps the hosted view. The previous view is hidden at once, without a transition, and
		/// its button reverted; the panel slide only runs when the menu was closed, so switching
		/// views while open leaves the panel in place.
		/// </summary>
		private void Show(IView view)
		{
			if (_currentPanel != null)
				_currentPanel.Hide();

			GlobalSingleton<AudioController>.Instance.PlayOpenMenuSound();

			if (_currentCloseButtonAnimation != null)
			{
				_currentButtonSelectedImage.gameObject.SetActive(false);
				_currentButtonImage.gameObject.SetActive(true);

				_currentCloseButtonAnimation.Play();
			}

			_currentPanel = view;
			_currentPanel.Show();

			if (!_isVisible)
			{
				// Stops a close slide still running and starts the open slide from the panel's
				// current local position, so reopening midway through closing continues from where
				// the panel is instead of jumping.
				_closeAnimation.Stop();
				_isVisible = true;
				_menuPanel.gameObject.SetActive(true);

				_openAnimation.SetStartPositionAsCurrentLocalPosition();
				_openAnimation.SetEndPosition(_openPosition);
				_openAnimation.Play();
			}
		}

		/// <summary>
		/// The panel accepts input only once the open slide has finished.
		/// </summary>
		private void OpenAnimation_OnEnd(IEffectable animation)
		{
			_menuPanel.interactable = true;
		}

		/// <summary>
		/// Does nothing when already closed. Input is blocked at once, before the slide, while the
		/// hosted view stays shown until CloseAnimation_OnEnd.
		/// </summary>
		public void Hide()
		{
			if (_isVisible)
			{
				if (_currentCloseButtonAnimation != null)
				{
					_currentButtonSelectedImage.gameObject.SetActive(false);
					_currentButtonImage.gameObject.SetActive(true);

					_currentCloseButtonAnimation.Play();
				}

				// Stops the open slide and starts the close slide from the current position,
				// mirroring Show.
				_openAnimation.Stop();
				_isVisible = false;
				_menuPanel.interactable = false;

				GlobalSingleton<AudioController>.Instance.PlayCloseMenuSound();

				_closeAnimation.SetStartPositionAsCurrentLocalPosition();
				_closeAnimation.SetEndPosition(_closePosition);
				_closeAnimation.Play();
			}
		}

		/// <summary>
		/// Runs after the close slide: deactivates the panel, then hides and forgets the hosted
		/// view.
		/// </summary>
		private void CloseAnimation_OnEnd(IEffectable animation)
		{
			_menuPanel.gameObject.SetActive(false);

			_currentPanel.Hide();
			_currentPanel = null;
		}
	}
}
