/*
 * Runs two timed power-ups, auto tap and money multiply. Each one has an active period and a
 * cooldown, and both start together when the power-up begins. The Begin methods set the flags and
 * timers, Tick counts them down and calls the private End methods, and every change raises an
 * event. The controller stays registered with UpdateManager while any of the four active or
 * disabled flags is set, and is removed once all are clear. Initialize must run after the save
 * data is loaded, because it restores the cooldowns from it.
 */
using System;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
	public class PowerUpsController : Singleton<PowerUpsController>, ITickable
	{
		public event Action OnAutoTapDisabledChange;

		public event Action OnAutoTapDisabledTimeLeftChange;

		public event Action OnAutoTapBegin;

		public event Action OnAutoTapTimeLeftChange;

		public event Action OnAutoTapEnd;

		public event Action OnMoneyMultiplyDisabledChange;

		public event Action OnMoneyMultiplyDisabledTimeLeftChange;

		public event Action OnMoneyMultiplyBegin;

		public event Action OnMoneyMultiplyTimeLeftChange;

		public event Action OnMoneyMultiplyEnd;

		/// <summary>
		/// The cooldown counts from the moment the power-up begins, so with these defaults a 60
		/// second auto tap leaves 240 more seconds before it can be used again.
		/// </summary>
		[Header("Auto Tap")]
		[SerializeField] int _autoTapDisabledDuration = 300;
		[SerializeField] int _autoTapDuration = 60;
		[SerializeField] float _autoTapTimeRate = 0.5f;
		[SerializeField] Vector2 _minTapEffect;
		[SerializeField] Vector2 _maxTapEffect;
		[Header("Money Multiply")]
		[SerializeField] int _moneyMultiplyDisabledDuration = 300;
		[SerializeField] int _moneyMultiplyDuration = 60;
		[SerializeField] int _moneyMultiply = 10;

		bool _autoTapActive;
		bool _moneyMultiplyActive;
		float _autoTapTimeLeft;
		float _moneyMultiplyTimeLeft;
		bool _autoTapDisabled;
		bool _moneyMultiplyDisabled;
		float _autoTapDisabledTimeLeft;
		float _moneyMultiplyDisabledTimeLeft;
		/// <summary>
		/// This is the Time.time when the next automatic tap is due. It moves forward by a fixed
		/// step, so taps keep their schedule instead of drifting with frame time.
		/// </summary>
		float _nextAutoTap;

		public bool AutoTapActive
		{
			get
			{
				return _autoTapActive;
			}
		}

		public int AutoTapDuration
		{
			get
			{
				return _autoTapDuration;
			}
		}

		public bool MoneyMultiplyActive
		{
			get
			{
				return _moneyMultiplyActive;
			}
		}

		public int MoneyMultiplyDuration
		{
			get
			{
				return _moneyMultiplyDuration;
			}
		}

		public float AutoTapTimeLeft
		{
			get
			{
				return _autoTapTimeLeft;
			}
			private set
			{
				// The value is clamped at zero so the countdown never goes negative. The change
				// event fires on every write, including the start value set in BeginAutoTap.
				_autoTapTimeLeft = Mathf.Max(0, value);

				OnAutoTapTimeLeftChange?.Invoke();
			}
		}

		public float MoneyMultiplyTimeLeft
		{
			get
			{
				return _moneyMultiplyTimeLeft;
			}
			private set
			{
				_moneyMultiplyTimeLeft = Mathf.Max(0, value);

				OnMoneyMultiplyTimeLeftChange?.Invoke();
			}
		}

		public bool AutoTapDisabled
		{
			get
			{
				return _autoTapDisabled;
			}
		}

		public bool MoneyMultiplyDisabled
		{
			get
			{
				return _moneyMultiplyDisabled;
			}
		}

		public float AutoTapDisabledTimeLeft
		{
			get
			{
				return _autoTapDisabledTimeLeft;
			}
			private set
			{
				_autoTapDisabledTimeLeft = Mathf.Max(0, value);

				OnAutoTapDisabledTimeLeftChange?.Invoke();
			}
		}

		public float MoneyMultiplyDisabledTimeLeft
		{
			get
			{
				return _moneyMultiplyDisabledTimeLeft;
			}
			private set
			{
				_moneyMultiplyDisabledTimeLeft = Mathf.Max(0, value);

				OnMoneyMultiplyDisabledTimeLeftChange?.Invoke();
			}
		}

		public int MoneyMultiply
		{
			get
			{
				return _moneyMultiply;
			}
		}

		public void Initialize()
		{
			// Cooldowns keep running while the game is closed, so the seconds elapsed since the
			// last save are subtracted from them.
			float timeSinceLastUpdate = (float)PersistanceManager.Instance.CurrentSaveData.GetTimeSinceLastUpdate();

			// For example, a saved 300 with 120 seconds elapsed restores 180. If 400 seconds have
			// elapsed, it restores 0 and the power-up is available.
			_autoTapDisabledTimeLeft = PersistanceManager.Instance.CurrentSaveData.AutoTapDisabledTimeLeft > timeSinceLastUpdate ? PersistanceManager.Instance.CurrentSaveData.AutoTapDisabledTimeLeft - timeSinceLastUpdate : 0;
			_moneyMultiplyDisabledTimeLeft = PersistanceManager.Instance.CurrentSaveData.MoneyMultiplyDisabledTimeLeft > timeSinceLastUpdate ? PersistanceManager.Instance.CurrentSaveData.MoneyMultiplyDisabledTimeLeft - timeSinceLastUpdate : 0;
			// The fields are written directly, so no change events fire here. Only cooldowns are
			// restored; an active phase is never resumed.
			_autoTapDisabled = _autoTapDisabledTimeLeft > 0;
			_moneyMultiplyDisabled = _moneyMultiplyDisabledTimeLeft > 0;

			if (_autoTapDisabled || _moneyMultiplyDisabled)
			{
				UpdateManager.Instance.Add(this);
			}
		}

		public void BeginAutoTap()
		{
			// A call while the power-up is active is ignored, so its running timers are not
			// restarted.
			if (!_autoTapActive)
			{
				_autoTapActive = true;
				_autoTapDisabled = true;

				AutoTapTimeLeft = _autoTapDuration;
				AutoTapDisabledTimeLeft = _autoTapDisabledDuration;
				_nextAutoTap = Time.time + _autoTapTimeRate;

				// The controller registers only when both money multiply flags are clear;
				// otherwise it is already in UpdateManager and would be added twice.
				if (!_moneyMultiplyActive && !_moneyMultiplyDisabled)
				{
					UpdateManager.Instance.Add(this);
				}

				OnAutoTapDisabledChange?.Invoke();
				OnAutoTapBegin?.Invoke();
			}
		}

		void EndAutoTap()
		{
			_autoTapActive = false;

			// The controller stays registered while any other phase is still running.
			if (!_autoTapDisabled && !_moneyMultiplyActive && !_moneyMultiplyDisabled)
			{
				UpdateManager.Instance.Remove(this);
			}

			OnAutoTapEnd?.Invoke();
		}

		void EndAutoTapDisabled()
		{
			_autoTapDisabled = false;

			if (!_autoTapActive && !_moneyMultiplyActive && !_moneyMultiplyDisabled)
			{
				UpdateManager.Instance.Remove(this);
			}

			OnAutoTapDisabledChange?.Invoke();
		}

		public void BeginMoneyMultiply()
		{
			if (!_moneyMultiplyActive)
			{
				_moneyMultiplyActive = true;
				_moneyMultiplyDisabled = true;
				MoneyMultiplyTimeLeft = _moneyMultiplyDuration;
				MoneyMultiplyDisabledTimeLeft = _moneyMultiplyDisabledDuration;

				if (!_autoTapActive && !_autoTapDisabled)
				{
					UpdateManager.Instance.Add(this);
				}

				OnMoneyMultiplyDisabledChange?.Invoke();
				OnMoneyMultiplyBegin?.Invoke();
			}
		}

		void EndMoneyMultiply()
		{
			_moneyMultiplyActive = false;

			if (!_moneyMultiplyDisabled && !_autoTapActive && !_autoTapDisabled)
			{
				UpdateManager.Instance.Remove(this);
			}

			OnMoneyMultiplyEnd?.Invoke();
		}

		void EndMoneyMultiplyDisabled()
		{
			_moneyMultiplyDisabled = false;

			if (!_moneyMultiplyActive && !_autoTapActive && !_autoTapDisabled)
			{
				UpdateManager.Instance.Remove(this);
			}

			OnMoneyMultiplyDisabledChange?.Invoke();
		}

		public void Tick(float realDeltaTime)
		{
			// Each block counts down by Time.deltaTime and ends its phase on reaching zero. The
			// active blocks run before the cooldown blocks.
			if (_autoTapActive)
			{
				AutoTapTimeLeft -= Time.deltaTime;

				if (_autoTapTimeLeft <= 0)
				{
					EndAutoTap();
				}
				else if (Time.time >= _nextAutoTap)
				{
					// The tap lands at the screen centre shifted by a random offset between the
					// min and max tap effects. For example, on a 1080 wide screen with an x range
					// of -50 to 50, x falls between 490 and 590.
					PlayerController.Instance.Tap(new Vector2(Screen.width / 2 + UnityEngine.Random.Range(_minTapEffect.x, _maxTapEffect.x), Screen.height / 2 + UnityEngine.Random.Range(_minTapEffect.y, _maxTapEffect.y)));
					// At most one tap happens per Tick. If a frame lasts longer than the tap rate,
					// the schedule falls behind and catches up over later frames.
					_nextAutoTap += _autoTapTimeRate;
				}
			}

			if (_moneyMultiplyActive)
			{
				MoneyMultiplyTimeLeft -= Time.deltaTime;

				if (_moneyMultiplyTimeLeft <= 0)
				{
					EndMoneyMultiply();
				}
			}

			if (_autoTapDisabled)
			{
				AutoTapDisabledTimeLeft -= Time.deltaTime;

				if (_autoTapDisabledTimeLeft <= 0)
				{
					EndAutoTapDisabled();
				}
			}

			if (_moneyMultiplyDisabled)
			{
				MoneyMultiplyDisabledTimeLeft -= Time.deltaTime;

				if (_moneyMultiplyDisabledTimeLeft <= 0)
				{
					EndMoneyMultiplyDisabled();
				}
			}
		}
	}
}
