/*
 * Shows a countdown panel for each running power-up and stacks the panels in two fixed vertical
 * slots, in the order the power-ups began. Start subscribes to the controller's begin, end and
 * time-left events, so a power-up that begins before Start is not shown. When the panel in the
 * upper slot ends, the lower panel moves up to take its place.
 */
using TMPro;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
	public class PowerUpsView : Singleton<PowerUpsView>
	{
		/// <summary>
		/// These are the anchored y positions of the upper and lower slots.
		/// </summary>
		const int SLOT_1_Y = -175;
		const int SLOT_2_Y = -237;

		[SerializeField] RectTransform _autoTapPanel;
		[SerializeField] TMP_Text _autoTapTimeLeftText;
		[SerializeField] RectTransform _moneyMultiplyPanel;
		[SerializeField] TMP_Text _moneyMultiplyText;
		[SerializeField] TMP_Text _moneyMultiplyTimeLeftText;

		/// <summary>
		/// These hold the panels now in each slot, or null when a slot is free.
		/// </summary>
		RectTransform _slot1;
		RectTransform _slot2;

		void Start()
		{
			// The multiplier label is written only here, so a later change to MoneyMultiply is not
			// shown.
			_moneyMultiplyText.text = string.Format("x{0}", PowerUpsController.Instance.MoneyMultiply);

			PowerUpsController.Instance.OnAutoTapBegin += PowerUpsController_OnAutoTapBegin;
			PowerUpsController.Instance.OnAutoTapEnd += PowerUpsController_OnAutoTapEnd;
			PowerUpsController.Instance.OnAutoTapTimeLeftChange += PowerUpsController_OnAutoTapTimeLeftChange;
			PowerUpsController.Instance.OnMoneyMultiplyBegin += PowerUpsController_OnMoneyMultiplyBegin;
			PowerUpsController.Instance.OnMoneyMultiplyEnd += PowerUpsController_OnMoneyMultiplyEnd;
			PowerUpsController.Instance.OnMoneyMultiplyTimeLeftChange += PowerUpsController_OnMoneyMultiplyTimeLeftChange;
		}

		void PowerUpsController_OnAutoTapBegin()
		{
			// The first power-up to begin takes the upper slot and the second takes the lower one.
			// Nothing checks whether this panel already has a slot; the controller's guard against
			// a second begin prevents that case.
			if (_slot1 == null)
			{
				_autoTapPanel.anchoredPosition = new Vector2(_autoTapPanel.anchoredPosition.x, SLOT_1_Y);
				_slot1 = _autoTapPanel;
			}
			else
			{
				_autoTapPanel.anchoredPosition = new Vector2(_autoTapPanel.anchoredPosition.x, SLOT_2_Y);
				_slot2 = _autoTapPanel;
			}
			_autoTapTimeLeftText.text = UIHelper.FormatTime(PowerUpsController.Instance.AutoTapTimeLeft);
			_autoTapPanel.gameObject.SetActive(true);
		}

		void PowerUpsController_OnAutoTapEnd()
		{
			_autoTapPanel.gameObject.SetActive(false);
			_autoTapTimeLeftText.text = string.Empty;

			// Freeing the upper slot promotes the lower panel into it, so one remaining panel
			// always sits at the top.
			if (_autoTapPanel == _slot1)
			{
				_slot1 = null;

				if (_slot2 != null)
				{
					_slot1 = _slot2;
					_slot2 = null;
					_slot1.anchoredPosition = new Vector2(_slot1.anchoredPosition.x, SLOT_1_Y);
				}
			}
			else if (_autoTapPanel == _slot2)
			{
				_slot2 = null;
			}
		}

		void PowerUpsController_OnAutoTapTimeLeftChange()
		{
			_autoTapTimeLeftText.text = UIHelper.FormatTime(PowerUpsController.Instance.AutoTapTimeLeft);
		}

		void PowerUpsController_OnMoneyMultiplyBegin()
		{
			if (_slot1 == null)
			{
				_moneyMultiplyPanel.anchoredPosition = new Vector2(_moneyMultiplyPanel.anchoredPosition.x, SLOT_1_Y);
				_slot1 = _moneyMultiplyPanel;
			}
			else
			{
				_moneyMultiplyPanel.anchoredPosition = new Vector2(_moneyMultiplyPanel.anchoredPosition.x, SLOT_2_Y);
				_slot2 = _moneyMultiplyPanel;
			}

			_moneyMultiplyTimeLeftText.text = UIHelper.FormatTime(PowerUpsController.Instance.MoneyMultiplyTimeLeft);
			_moneyMultiplyPanel.gameObject.SetActive(true);
		}

		void PowerUpsController_OnMoneyMultiplyEnd()
		{
			_moneyMultiplyPanel.gameObject.SetActive(false);
			_moneyMultiplyTimeLeftText.text = string.Empty;

			// The money multiply panel frees its slot the same way, and the other panel moves up
			// if it was below.
			if (_moneyMultiplyPanel == _slot1)
			{
				_slot1 = null;

				if (_slot2 != null)
				{
					_slot1 = _slot2;
					_slot2 = null;
					_slot1.anchoredPosition = new Vector2(_slot1.anchoredPosition.x, SLOT_1_Y);
				}
			}
			else if (_moneyMultiplyPanel == _slot2)
			{
				_slot2 = null;
			}
		}

		void PowerUpsController_OnMoneyMultiplyTimeLeftChange()
		{
			_moneyMultiplyTimeLeftText.text = UIHelper.FormatTime(PowerUpsController.Instance.MoneyMultiplyTimeLeft);
		}
	}
}
