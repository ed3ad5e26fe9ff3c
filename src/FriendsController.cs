/*
 * Manages up to four ally slots. Each filled slot has a spawned ally and a repeating timer that
 * damages the enemies. Initialize reads each prefab's saved FriendState and places saved allies.
 * PurchaseFriend puts an unlocked ally into the lowest empty slot if the player can pay that
 * slot's price. UpgradeFriend raises a slot's level, UnlockFriend marks an ally unlocked, and
 * Reset empties all slots. Every method works on the shared _friendsState table keyed by prefab,
 * which Initialize fills, so Initialize must run first.
 */
using MovementEffects;
using System;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    public class FriendsController : Singleton<FriendsController>
    {
        /// <summary>
        /// Initialize reads this array once and then sets it to null, so it cannot be run twice.
        /// </summary>
        [SerializeField] Friend[] _friendsPrefabs;  
        [SerializeField] Transform _slot_1;
        [SerializeField] Transform _slot_2;
        [SerializeField] Transform _slot_3;
        [SerializeField] Transform _slot_4;

        /// <summary>
        /// Each value is both the timer period in seconds and a multiplier on the slot's damage.
        /// For example, a rate of 2 with a damage value of 30 deals 60 every 2 seconds, which is 30
        /// per second.
        /// </summary>
        [SerializeField] float _friend1AttackRate;
        [SerializeField] float _friend2AttackRate;
        [SerializeField] float _friend3AttackRate;
        [SerializeField] float _friend4AttackRate;

        /// <summary>
        /// A slot field holds the same object stored in _friendsState, so edits made through either
        /// reference are the same. Null marks an empty slot.
        /// </summary>
        FriendState _friendSlot_1;
        FriendState _friendSlot_2;
        FriendState _friendSlot_3;
        FriendState _friendSlot_4;

        /// <summary>
        /// These hold the latest timer started for each slot; Reset kills all four.
        /// </summary>
        CoroutineHandle _friendAttack_1;
        CoroutineHandle _friendAttack_2;
        CoroutineHandle _friendAttack_3;
        CoroutineHandle _friendAttack_4;

        public FriendState FriendSlot_1 { get { return _friendSlot_1; } }
        public FriendState FriendSlot_2 { get { return _friendSlot_2; } }
        public FriendState FriendSlot_3 { get { return _friendSlot_3; } }
        public FriendState FriendSlot_4 { get { return _friendSlot_4; } }

        public event Action<FriendState> OnFriendUnlocked;
        public event Action<FriendState> OnFriendUpgrade;
        public event Action<FriendState> OnFriendAdded;

        /// <summary>
        /// Keyed by prefab, not by spawned instance, so callers such as PurchaseFriend and
        /// UnlockFriend must pass the prefab.
        /// </summary>
        Dictionary<Friend, FriendState> _friendsState = new Dictionary<Friend, FriendState>();

        /// <summary>
        /// Counts unlocked allies; UnlockFriend compares it with the table size to grant the
        /// achievement.
        /// </summary>
        int _unlockedFriends;

        public Dictionary<Friend, FriendState> FriendsState { get => _friendsState; set => _friendsState = value; }

        public void Initialize()
        {
            for (int i = 0; i < _friendsPrefabs.Length; i++)
            {
                // The save data is queried by the prefab's Key, and the returned state is stored
                // as-is in the table below.
                var friendState = GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.GetFriendState(_friendsPrefabs[i].Key);
                if (friendState.Unlocked)
                    _unlockedFriends++;

                // The saved slot number picks where the ally goes. Each of cases 1 to 4 spawns the
                // prefab at that slot's transform, stores the state in the slot field, and
                // registers owned treasures under that slot number. It then notifies
                // ProgressionController before OnFriendAdded listeners and starts the slot's
                // attack timer.
                switch (friendState.Slot)
                {
                    case 1:
                        friendState.Friend = Instantiate(_friendsPrefabs[i], _slot_1.position, _slot_1.rotation);
                        _friendSlot_1 = friendState;
                        if (friendState.HasTreasure1) Singleton<TreasuresController>.Instance.AddTreasure(_friendsPrefabs[i].Treasure1, 1);
                        if (friendState.HasTreasure2) Singleton<TreasuresController>.Instance.AddTreasure(_friendsPrefabs[i].Treasure2, 1);
                        if (friendState.HasTreasure3) Singleton<TreasuresController>.Instance.AddTreasure(_friendsPrefabs[i].Treasure3, 1);
                        Singleton<ProgressionController>.Instance.FriendsController_OnFriendChange(friendState);
                        if (OnFriendAdded != null) OnFriendAdded(friendState);

                        // The timer repeats until Reset stops it; the null check inside lets a
                        // cleared slot stop dealing damage.
                        _friendAttack_1 = Timing.CallPeriodically(float.PositiveInfinity, _friend1AttackRate, () =>
                        {
                            if (_friendSlot_1 != null)
                                Singleton<EnemiesController>.Instance.TakeDamage(BigInteger.Multiply(_friend1AttackRate, Singleton<ProgressionController>.Instance.Friend1Damage));
                        });

                        break;
                    // Same steps as slot 1, using slot 2's transform, rate, damage and treasure
                    // slot number.
                    case 2:
                        friendState.Friend = Instantiate(_friendsPrefabs[i], _slot_2.position, _slot_2.rotation);
                        _friendSlot_2 = friendState;
                        if (friendState.HasTreasure1) Singleton<TreasuresController>.Instance.AddTreasure(_friendsPrefabs[i].Treasure1, 2);
                        if (friendState.HasTreasure2) Singleton<TreasuresController>.Instance.AddTreasure(_friendsPrefabs[i].Treasure2, 2);
                        if (friendState.HasTreasure3) Singleton<TreasuresController>.Instance.AddTreasure(_friendsPrefabs[i].Treasure3, 2);
                        Singleton<ProgressionController>.Instance.FriendsController_OnFriendChange(friendState);
                        if (OnFriendAdded != null) OnFriendAdded(friendState);

                        _friendAttack_2 = Timing.CallPeriodically(float.PositiveInfinity, _friend2AttackRate, () =>
                        {
                            if (_friendSlot_2 != null)
                                Singleton<EnemiesController>.Instance.TakeDamage(BigInteger.Multiply(_friend2AttackRate, Singleton<ProgressionController>.Instance.Friend2Damage));
                        });
                        break;
                    // Same steps as slot 1, using slot 3's values.
                    case 3:
                        friendState.Friend = Instantiate(_friendsPrefabs[i], _slot_3.position, _slot_3.rotation);
                        _friendSlot_3 = friendState;
                        if (friendState.HasTreasure1) Singleton<TreasuresController>.Instance.AddTreasure(_friendsPrefabs[i].Treasure1, 3);
                        if (friendState.HasTreasure2) Singleton<TreasuresController>.Instance.AddTreasure(_friendsPrefabs[i].Treasure2, 3);
                        if (friendState.HasTreasure3) Singleton<TreasuresController>.Instance.AddTreasure(_friendsPrefabs[i].Treasure3, 3);
                        Singleton<ProgressionController>.Instance.FriendsController_OnFriendChange(friendState);
                        if (OnFriendAdded != null) OnFriendAdded(friendState);
                        _friendAttack_3 = Timing.CallPeriodically(float.PositiveInfinity, _friend3AttackRate, () =>
                        {
                            if (_friendSlot_3 != null)
                                Singleton<EnemiesController>.Instance.TakeDamage(BigInteger.Multiply(_friend3AttackRate, Singleton<ProgressionController>.Instance.Friend3Damage));
                        });
                        break;
                    // Same steps as slot 1, using slot 4's values.
                    case 4:
                        friendState.Friend = Instantiate(_friendsPrefabs[i], _slot_4.position, _slot_4.rotation);
                        _friendSlot_4 = friendState;
                        if (friendState.HasTreasure1) Singleton<TreasuresController>.Instance.AddTreasure(_friendsPrefabs[i].Treasure1, 4);
                        if (friendState.HasTreasure2) Singleton<TreasuresController>.Instance.AddTreasure(_friendsPrefabs[i].Treasure2, 4);
                        if (friendState.HasTreasure3) Singleton<TreasuresController>.Instance.AddTreasure(_friendsPrefabs[i].Treasure3, 4);
                        Singleton<ProgressionController>.Instance.FriendsController_OnFriendChange(friendState);
                        if (OnFriendAdded != null) OnFriendAdded(friendState);

                        _friendAttack_4 = Timing.CallPeriodically(float.PositiveInfinity, _friend4AttackRate, () =>
                        {
                            if (_friendSlot_4 != null)
                                Singleton<EnemiesController>.Instance.TakeDamage(BigInteger.Multiply(_friend4AttackRate, Singleton<ProgressionController>.Instance.Friend4Damage));
                        });
                        break;
                    // Any slot outside 1 to 4, including 0, is normalized to 0. The state then
                    // keeps the prefab itself instead of an instance, and Reset uses Slot 0 to
                    // avoid destroying that prefab.
                    default:
                        friendState.Slot = 0;
                        friendState.Friend = _friendsPrefabs[i];
                        break;
                }

                // Dictionary.Add throws if the same prefab appears twice in the array.
                _friendsState.Add(_friendsPrefabs[i], friendState);
            }

            // After this, calling Initialize again would throw when reading the array's Length.
            _friendsPrefabs = null;
        }

        public bool PurchaseFriend(Friend friendPrefab)
        {
            // The indexer throws KeyNotFoundException for a prefab that Initialize did not load. A
            // locked ally falls through to false without spending money.
            if (_friendsState[friendPrefab].Unlocked)
            {
                // Only the lowest empty slot is tried, and the price belongs to the slot, not the
                // ally. If slot 1 is empty but Friend1Price is too high, the method returns false
                // without trying slot 2.
                if (_friendSlot_1 == null)
                {
                    if (Singleton<PlayerController>.Instance.Money >= Singleton<ProgressionController>.Instance.Friend1Price)
                    {
                        // Money is taken before the ally is spawned.
                        Singleton<PlayerController>.Instance.SubstractMoney(Singleton<ProgressionController>.Instance.Friend1Price);
                        _friendSlot_1 = _friendsState[friendPrefab];
                        // The state's Friend changes from the prefab to the new instance, and Slot
                        // is set so that later saves, and Reset's destroy check, treat the ally as
                        // placed.
                        _friendSlot_1.Friend = Instantiate(friendPrefab, _slot_1.position, _slot_1.rotation);
                        _friendSlot_1.Slot = 1;
                        if (_friendSlot_1.HasTreasure1) Singleton<TreasuresController>.Instance.AddTreasure(friendPrefab.Treasure1, 1);
                        if (_friendSlot_1.HasTreasure2) Singleton<TreasuresController>.Instance.AddTreasure(friendPrefab.Treasure2, 1);
                        if (_friendSlot_1.HasTreasure3) Singleton<TreasuresController>.Instance.AddTreasure(friendPrefab.Treasure3, 1);
                        Singleton<ProgressionController>.Instance.FriendsController_OnFriendChange(_friendSlot_1);
                        if (OnFriendAdded != null) OnFriendAdded(_friendSlot_1);

                        // The new handle replaces the stored one for this slot, and Reset later
                        // kills the timer through it.
                        _friendAttack_1 = Timing.CallPeriodically(float.PositiveInfinity, _friend1AttackRate, () =>
                        {
                            if (_friendSlot_1 != null)
                                Singleton<EnemiesController>.Instance.TakeDamage(BigInteger.Multiply(_friend1AttackRate, Singleton<ProgressionController>.Instance.Friend1Damage));
                        });
                        return true;
                    }
                }
                else if (_friendSlot_2 == null)
                {
                    // Reached only when slot 1 is taken; the same steps as slot 1, with slot 2's
                    // price and values.
                    if (Singleton<PlayerController>.Instance.Money >= Singleton<ProgressionController>.Instance.Friend2Price)
                    {
                        Singleton<PlayerController>.Instance.SubstractMoney(Singleton<ProgressionController>.Instance.Friend2Price);
                        _friendSlot_2 = _friendsState[friendPrefab];
                        _friendSlot_2.Friend = Instantiate(friendPrefab, _slot_2.position, _slot_2.rotation);
                        _friendSlot_2.Slot = 2;
                        if (_friendSlot_2.HasTreasure1) Singleton<TreasuresController>.Instance.AddTreasure(friendPrefab.Treasure1, 2); 
                        if (_friendSlot_2.HasTreasure2) Singleton<TreasuresController>.Instance.AddTreasure(friendPrefab.Treasure2, 2); 
                        if (_friendSlot_2.HasTreasure3) Singleton<TreasuresController>.Instance.AddTreasure(friendPrefab.Treasure3, 2);
                        Singleton<ProgressionController>.Instance.FriendsController_OnFriendChange(_friendSlot_2);
                        if (OnFriendAdded != null) OnFriendAdded(_friendSlot_2);

                        _friendAttack_2 = Timing.CallPeriodically(float.PositiveInfinity, _friend2AttackRate, () =>
                        {
                            if (_friendSlot_2 != null)
                                Singleton<EnemiesController>.Instance.TakeDamage(BigInteger.Multiply(_friend2AttackRate, Singleton<ProgressionController>.Instance.Friend2Damage));
                        });
                        return true;
                    }
                }
                else if (_friendSlot_3 == null)
                {
                    // Reached only when slots 1 and 2 are taken; uses slot 3's price and values.
                    if (Singleton<PlayerController>.Instance.Money >= Singleton<ProgressionController>.Instance.Friend3Price)
                    {
                        Singleton<PlayerController>.Instance.SubstractMoney(Singleton<ProgressionController>.Instance.Friend3Price);
                        _friendSlot_3 = _friendsState[friendPrefab];
                        _friendSlot_3.Friend = Instantiate(friendPrefab, _slot_3.position, _slot_3.rotation);
                        _friendSlot_3.Slot = 3;
                        if (_friendSlot_3.HasTreasure1) Singleton<TreasuresController>.Instance.AddTreasure(friendPrefab.Treasure1, 3); 
                        if (_friendSlot_3.HasTreasure2) Singleton<TreasuresController>.Instance.AddTreasure(friendPrefab.Treasure2, 3); 
                        if (_friendSlot_3.HasTreasure3) Singleton<TreasuresController>.Instance.AddTreasure(friendPrefab.Treasure3, 3);
                        Singleton<ProgressionController>.Instance.FriendsController_OnFriendChange(_friendSlot_3);
                        if (OnFriendAdded != null) OnFriendAdded(_friendSlot_3);
                        _friendAttack_3 = Timing.CallPeriodically(float.PositiveInfinity, _friend3AttackRate, () =>
                        {
                            if (_friendSlot_3 != null)
                                Singleton<EnemiesController>.Instance.TakeDamage(BigInteger.Multiply(_friend3AttackRate, Singleton<ProgressionController>.Instance.Friend3Damage));
                        });
                        return true;
                    }
                }
                else if (_friendSlot_4 == null)
                {
                    // Reached only when slots 1 to 3 are taken; uses slot 4's price and values.
                    if (Singleton<PlayerController>.Instance.Money >= Singleton<ProgressionController>.Instance.Friend4Price)
                    {
                        Singleton<PlayerController>.Instance.SubstractMoney(Singleton<ProgressionController>.Instance.Friend4Price);
                        _friendSlot_4 = _friendsState[friendPrefab];
                        _friendSlot_4.Friend = Instantiate(friendPrefab, _slot_4.position, _slot_4.rotation);
                        _friendSlot_4.Slot = 4;
                        if (_friendSlot_4.HasTreasure1) Singleton<TreasuresController>.Instance.AddTreasure(friendPrefab.Treasure1, 4); 
                        if (_friendSlot_4.HasTreasure2) Singleton<TreasuresController>.Instance.AddTreasure(friendPrefab.Treasure2, 4); 
                        if (_friendSlot_4.HasTreasure3) Singleton<TreasuresController>.Instance.AddTreasure(friendPrefab.Treasure3, 4);
                        Singleton<ProgressionController>.Instance.FriendsController_OnFriendChange(_friendSlot_4);
                        if (OnFriendAdded != null) OnFriendAdded(_friendSlot_4);

                        _friendAttack_4 = Timing.CallPeriodically(float.PositiveInfinity, _friend4AttackRate, () =>
                        {
                            if (_friendSlot_4 != null)
                                Singleton<EnemiesController>.Instance.TakeDamage(BigInteger.Multiply(_friend4AttackRate,Singleton<ProgressionController>.Instance.Friend4Damage));
                        });
                        return true;
                    }
                }
            }
            // Returned when the ally is locked, all four slots are full, or the lowest empty
            // slot's price cannot be paid.
            return false;
        }

        public bool UpgradeFriend(int slot)
        {
            // Any slot number outside 1 to 4, or an empty slot, returns false. The cost comes from
            // ProgressionController for that slot. Level is raised before ProgressionController is
            // notified, and OnFriendUpgrade fires last.
            switch (slot)
            {
                case 1:
                    if (_friendSlot_1 != null && Singleton<PlayerController>.Instance.Money >= Singleton<ProgressionController>.Instance.Friend1UpgradeCost)
                    {
                        Singleton<PlayerController>.Instance.SubstractMoney(Singleton<ProgressionController>.Instance.Friend1UpgradeCost);
                        // Only the level changes here; the slot's timer keeps running and reads
                        // the new damage value on its next tick.
                        _friendSlot_1.Level++;
                        Singleton<ProgressionController>.Instance.FriendsController_OnFriendChange(_friendSlot_1);
                        if (OnFriendUpgrade != null) OnFriendUpgrade(_friendSlot_1);
                        return true;
                    }
                    break;
                case 2:
                    if (_friendSlot_2 != null && Singleton<PlayerController>.Instance.Money >= Singleton<ProgressionController>.Instance.Friend2UpgradeCost)
                    {
                        Singleton<PlayerController>.Instance.SubstractMoney(Singleton<ProgressionController>.Instance.Friend2UpgradeCost);
                        _friendSlot_2.Level++;
                        Singleton<ProgressionController>.Instance.FriendsController_OnFriendChange(_friendSlot_2);
                        if (OnFriendUpgrade != null) OnFriendUpgrade(_friendSlot_2);
                        return true;
                    }
                    break;
                case 3:
                    if (_friendSlot_3 != null && Singleton<PlayerController>.Instance.Money >= Singleton<ProgressionController>.Instance.Friend3UpgradeCost)
                    {
                        Singleton<PlayerController>.Instance.SubstractMoney(Singleton<ProgressionController>.Instance.Friend3UpgradeCost);
                        _friendSlot_3.Level++;
                        Singleton<ProgressionController>.Instance.FriendsController_OnFriendChange(_friendSlot_3);
                        if (OnFriendUpgrade != null) OnFriendUpgrade(_friendSlot_3);
                        return true;
                    }
                    break;
                case 4:
                    if (_friendSlot_4 != null && Singleton<PlayerController>.Instance.Money >= Singleton<ProgressionController>.Instance.Friend4UpgradeCost)
                    {
                        Singleton<PlayerController>.Instance.SubstractMoney(Singleton<ProgressionController>.Instance.Friend4UpgradeCost);
                        _friendSlot_4.Level++;
                        Singleton<ProgressionController>.Instance.FriendsController_OnFriendChange(_friendSlot_4);
                        if (OnFriendUpgrade != null) OnFriendUpgrade(_friendSlot_4);
                        return true;
                    }
                    break;
            }
            return false;
        }

        public void UnlockFriend(Friend friendPrefab)
        {
            // The indexer throws for a prefab that is not in the table.
            var state = _friendsState[friendPrefab];
            state.Unlocked = true;
            _unlockedFriends++;
            // The achievement fires when the counter reaches the number of tracked allies; for
            // example, with four allies, the fourth unlock triggers it.
            if (_unlockedFriends == _friendsState.Count)
                SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.UnlockAchievement("achievement_rabbits_assemble");
            // Listeners are told after the achievement check, with the updated state.
            if (OnFriendUnlocked != null) OnFriendUnlocked(state);
        }

        /// <summary>
        /// Empties every slot, removing its ally and stopping its attack timer, and sets each level
        /// back to 1, but keeps unlocks and treasure flags.
        /// </summary>
        public void Reset()
        {
            // The loop works on the same state objects the slot fields point to, so their Slot,
            // Level and Friend values are reset as well.
            foreach (var friendState in _friendsState)
            {
                // A placed ally is its own object; an unplaced one holds the prefab, which stays.
                if (friendState.Value.Slot > 0)
                    Destroy(friendState.Value.Friend.gameObject);
                friendState.Value.Friend = null;
                friendState.Value.Slot = 0;
                friendState.Value.Level = 1;
            }
            // Nulling the slots makes any still-running timer callback skip its damage call.
            _friendSlot_1 = null;
            _friendSlot_2 = null;
            _friendSlot_3 = null;
            _friendSlot_4 = null;
            // Killing these handles ends timers that were set to repeat for an infinite duration.
            Timing.KillCoroutines(_friendAttack_1);
            Timing.KillCoroutines(_friendAttack_2);
            Timing.KillCoroutines(_friendAttack_3);
            Timing.KillCoroutines(_friendAttack_4);
        }

        /// <summary>
        /// True when any ally is unlocked but not placed; it does not check money or free slots.
        /// </summary>
        public bool HasPurchasableFriend()
        {
            foreach (var friendState in _friendsState.Values)
            {
                if (friendState.Unlocked && friendState.Slot == 0)
                    return true;
            }
            return false;
        }
    }
}
