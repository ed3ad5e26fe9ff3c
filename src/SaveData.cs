/*
 * Holds the player's saved progress, settings, power-up cooldowns and counters as plain fields
 * behind unchecked properties. GetTimeSinceLastUpdate gives the seconds since the last write,
 * which the power-up controller uses to age its timers on load, and GetFriendState looks up a
 * friend's state by key. Money is stored as an array of uint words and converted to and from
 * BigInteger on every access. Friend states are stored as an array of key and state pairs.
 */
using System.Numerics;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
	/// <summary>
	/// Serializable so that PersistanceManager's BinaryFormatter can store every field;
	/// properties here add no validation, so any value written is persisted as is.
	/// </summary>
	[System.Serializable]
	public class SaveData
	{
		/// <summary>
		/// This is a timestamp in DateTime ticks of 100 nanoseconds, compared with DateTime.Now in
		/// GetTimeSinceLastUpdate.
		/// </summary>
		[SerializeField] long _lastUpdateTicks;
		/// <summary>
		/// Player level, combat level, wave and best level all start at 1 on a new save.
		/// </summary>
		[SerializeField] uint _playerLevel = 1;
		[SerializeField] uint[] _money;
		[SerializeField] SaveFriendState[] _friendsState;
		[SerializeField] uint _combatLevel = 1;
		[SerializeField] byte _combatWave = 1;
		[SerializeField] uint _bestCombatLevel = 1;
		[SerializeField] int _nextMissionIndex;
		[SerializeField] int _currentTutorialStep;
		[SerializeField] int _currentStoryIndex;
		[SerializeField] bool _isMusicOn = true;
		[SerializeField] bool _isSoundOn = true;
		/// <summary>
		/// These hold the seconds of cooldown left when the game was saved.
		/// PowerUpsController.Initialize subtracts the elapsed time from them.
		/// </summary>
		[SerializeField] int _autoTapDisabledTimeLeft;
		[SerializeField] int _moneyMultiplyDisabledTimeLeft;
		[SerializeField] int _totalTaps;
		[SerializeField] int _totalRabbitcorn;
		[SerializeField] int _totalResets;

		public long LastUpdateTicks
		{
			get
			{
				return _lastUpdateTicks;
			}
			set
			{
				_lastUpdateTicks = value;
			}
		}

		public uint PlayerLevel
		{
			get
			{
				return _playerLevel;
			}
			set
			{
				_playerLevel = value;
			}
		}

		public BigInteger Money
		{
			get
			{
				// A null or empty array reads as zero, so a new save starts with no money. Each
				// read builds a new BigInteger from the stored words.
				return _money == null || _money.Length == 0 ? new BigInteger(0) : new BigInteger(_money);
			}
			set
			{
				_money = value.ToUIntArray();
			}
		}

		public SaveFriendState[] FriendsState
		{
			get
			{
				return _friendsState;
			}
			set
			{
				_friendsState = value;
			}
		}

		public uint CombatLevel
		{
			get
			{
				return _combatLevel;
			}
			set
			{
				_combatLevel = value;
			}
		}

		public byte CombatWave
		{
			get
			{
				return _combatWave;
			}
			set
			{
				_combatWave = value;
			}
		}

		public uint BestCombatLevel
		{
			get
			{
				return _bestCombatLevel;
			}
			set
			{
				_bestCombatLevel = value;
			}
		}

		public int NextMissionIndex
		{
			get
			{
				return _nextMissionIndex;
			}
			set
			{
				_nextMissionIndex = value;
			}
		}

		public int CurrentTutorialStep
		{
			get
			{
				return _currentTutorialStep;
			}
			set
			{
				_currentTutorialStep = value;
			}
		}

		public int CurrentStoryIndex
		{
			get
			{
				return _currentStoryIndex;
			}
			set
			{
				_currentStoryIndex = value;
			}
		}

		public bool IsMusicOn
		{
			get
			{
				return _isMusicOn;
			}
			set
			{
				_isMusicOn = value;
			}
		}

		public bool IsSoundOn
		{
			get
			{
				return _isSoundOn;
			}
			set
			{
				_isSoundOn = value;
			}
		}

		public int AutoTapDisabledTimeLeft
		{
			get
			{
				return _autoTapDisabledTimeLeft;
			}
			set
			{
				_autoTapDisabledTimeLeft = value;
			}
		}

		public int MoneyMultiplyDisabledTimeLeft
		{
			get
			{
				return _moneyMultiplyDisabledTimeLeft;
			}
			set
			{
				_moneyMultiplyDisabledTimeLeft = value;
			}
		}

		public int TotalTaps
		{
			get
			{
				return _totalTaps;
			}
			set
			{
				_totalTaps = value;
			}
		}

		public int TotalRabbitcorn
		{
			get
			{
				return _totalRabbitcorn;
			}
			set
			{
				_totalRabbitcorn = value;
			}
		}

		public int TotalResets
		{
			get
			{
				return _totalResets;
			}
			set
			{
				_totalResets = value;
			}
		}

		public double GetTimeSinceLastUpdate()
		{
			// Ticks are 100 nanoseconds each, so a difference of 600,000,000 ticks gives 60
			// seconds. The result is only meaningful if LastUpdateTicks was also taken from local
			// time.
			return System.TimeSpan.FromTicks(System.DateTime.Now.Ticks - LastUpdateTicks).TotalSeconds;
		}

		public FriendState GetFriendState(string friendKey)
		{
			// The search is linear by key, and the first match wins if a key appears twice. A null
			// array or a missing key returns a new FriendState, which is not added to the array.
			if (_friendsState != null)
				for (int i = 0; i < _friendsState.Length; i++)
				{
					if (friendKey == _friendsState[i].Key)
						return _friendsState[i].FriendState;
				}

			return new FriendState();
		}

		[System.Serializable]
		public class SaveFriendState
		{
			[SerializeField] string _key;
			[SerializeField] FriendState _friendState;

			public SaveFriendState(string key, FriendState friendState)
			{
				_key = key;
				_friendState = friendState;
			}

			public string Key
			{
				get
				{
					return _key;
				}
			}

			public FriendState FriendState
			{
				get
				{
					return _friendState;
				}
			}
		}
	}
}
