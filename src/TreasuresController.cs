/*
 * Treasure holds inspector data for one collectible: its display texts and three bonus values.
 * TreasuresController adds the bonuses of received treasures into multipliers that start at 1 and
 * keeps the treasures in a list. GiveRandomTreasure draws one missing treasure slot uniformly from
 * the unlocked friends, marks it owned on that friend's state and reports whether any friend is
 * still locked. Reset sets every multiplier back to 1 and empties the list, but leaves the
 * friends' owned flags alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    // ----- class -----
    [Serializable]
    public class Treasure
    {
        // ----- params ------

        [SerializeField]
        private Sprite _icon = default;

        [SerializeField]
        private string _name = default;

        [SerializeField]
        private string _effectDescription = default;

        [TextArea(3, 10)]
        [SerializeField]
        private string _loreDescription = default;

        /// <summary>
        /// AddTreasure adds this only to the friend multiplier chosen by its slot argument; the
        /// money and tap values always apply.
        /// </summary>
        [SerializeField]
        private float _friendDamageMultiplicator = default;

        [SerializeField]
        private float _tapDamageMultiplicator = default;

        [SerializeField]
        private float _moneyRewardMultiplicator = default;

        // ----- puplic members -----

        public Sprite Icon
        {
            get
            {
                return _icon;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string EffectDescription
        {
            get
            {
                return _effectDescription;
            }
        }

        public string LoreDescription
        {
            get
            {
                return _loreDescription;
            }
        }

        public float FriendDamageMultiplicator
        {
            get
            {
                return _friendDamageMultiplicator;
            }
        }

        public float TapDamageMultiplicator
        {
            get
            {
                return _tapDamageMultiplicator;
            }
        }

        public float MoneyRewardMultiplicator
        {
            get
            {
                return _moneyRewardMultiplicator;
            }
        }
    }

    public class TreasuresController : Singleton<TreasuresController>
    {
        // ----- public members -----

        public float MoneyRewardMultiplicator
        {
            get
            {
                return _moneyRewardMultiplicator;
            }
        }

        public float TapDamageMultiplicator
        {
            get
            {
                return _tapDamageMultiplicator;
            }
        }

        public float Friend1DamageMultiplicator
        {
            get
            {
                return _friend1DamageMultiplicator;
            }
        }

        public float Friend2DamageMultiplicator
        {
            get
            {
                return _friend2DamageMultiplicator;
            }
        }

        public float Friend3DamageMultiplicator
        {
            get
            {
                return _friend3DamageMultiplicator;
            }
        }

        public float Friend4DamageMultiplicator
        {
            get
            {
                return _friend4DamageMultiplicator;
            }
        }

        public List<Treasure> AvailableTreasures
        {
            get
            {
                return _availableTreasures;
            }
        }

        // ----- private members -----

        private float _moneyRewardMultiplicator = 1.0f;

        private float _tapDamageMultiplicator = 1.0f;

        private float _friend1DamageMultiplicator = 1.0f;

        private float _friend2DamageMultiplicator = 1.0f;

        private float _friend3DamageMultiplicator = 1.0f;

        private float _friend4DamageMultiplicator = 1.0f;

        private List<Treasure> _availableTreasures = new List<Treasure>();

        // ----- public methods -----

        public void AddTreasure(Treasure treasure, int slot)
        {
            _moneyRewardMultiplicator += treasure.MoneyRewardMultiplicator;
            _tapDamageMultiplicator += treasure.TapDamageMultiplicator;
            // Slots 1 to 4 pick a friend multiplier. Any other slot still adds the money and tap
            // bonuses and the list entry, but no friend bonus.
            switch (slot)
            {
                case 1:
                    _friend1DamageMultiplicator += treasure.FriendDamageMultiplicator;
                    break;
                case 2:
                    _friend2DamageMultiplicator += treasure.FriendDamageMultiplicator;
                    break;
                case 3:
                    _friend3DamageMultiplicator += treasure.FriendDamageMultiplicator;
                    break;
                case 4:
                    _friend4DamageMultiplicator += treasure.FriendDamageMultiplicator;
                    break;
            }
            // Nothing stops the same treasure from being added twice.
            _availableTreasures.Add(treasure);
        }

        public Treasure GiveRandomTreasure(out bool lockedFriends)
        {
            lockedFriends = false;
            // Counts every missing treasure slot across all unlocked friends; this count is the
            // range of the random draw.
            int potentialTreasures = 0;
            // Holds only unlocked friends with at least one missing slot, so the second pass walks
            // exactly the slots that were counted.
            var friendsState = new Dictionary<Friend, FriendState>();
            foreach (var friendState in FriendsController.Instance.FriendsState)
            {
                if (friendState.Value.Unlocked)
                {
                    bool hasPotentialTreasure = false;
                    if (!friendState.Value.HasTreasure1) 
                    { 
                        potentialTreasures++;
                        hasPotentialTreasure = true;
                    }
                    if (!friendState.Value.HasTreasure2)
                    {
                        potentialTreasures++;
                        hasPotentialTreasure = true;
                    }
                    if (!friendState.Value.HasTreasure3)
                    {
                        potentialTreasures++;
                        hasPotentialTreasure = true;
                    }
                    if (hasPotentialTreasure)
                    {
                        friendsState.Add(friendState.Key, friendState.Value);
                    }
                }
                else
                {
                    // Any locked friend sets this, so the caller can tell the collection is not
                    // yet complete.
                    lockedFriends = true;
                }
            }

            // With nothing missing, null is returned, and lockedFriends still reports any locked
            // friends.
            if (potentialTreasures == 0)
            {
                return null;
            }
            // With one missing slot left and no friend locked, this draw completes the collection,
            // so the achievement unlocks now.
            if (potentialTreasures == 1 && !lockedFriends)
            {
                SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.UnlockAchievement("achievement_gotta_cach_em_all");
            }

            // The int Range excludes its upper bound, giving 0 to count - 1. Example: friend A
            // misses slots 1 and 3 and friend B misses slot 2, so the count is 3; a draw of 2
            // skips A's slot 1 (down to 1) and A's slot 3 (down to 0), then returns B's Treasure2.
            var random = UnityEngine.Random.Range(0, potentialTreasures);
            foreach (var friendState in friendsState)
            {
                if (!friendState.Value.HasTreasure1)
                {
                    if (random == 0)
                    {
                        // The owned flag is set here, so the same slot cannot be drawn again.
                        friendState.Value.HasTreasure1 = true;
                        potentialTreasures--;
                        return friendState.Key.Treasure1;
                    }
                    random--;
                }
                if (!friendState.Value.HasTreasure2)
                {
                    if (random == 0)
                    {
                        friendState.Value.HasTreasure2 = true;
                        potentialTreasures--;
                        return friendState.Key.Treasure2;
                    }
                    random--;
                }
                if (!friendState.Value.HasTreasure3)
                {
                    if (random == 0)
                    {
                        friendState.Value.HasTreasure3 = true;
                        potentialTreasures--;
                        return friendState.Key.Treasure3;
                    }
                    random--;
                }
            }
            return null;
        }

        public void Reset()
        {
            // Only the multipliers and the list are reset; the HasTreasure flags on friend states
            // are left unchanged.
            _moneyRewardMultiplicator = 1.0f;

            _tapDamageMultiplicator = 1.0f;

            _friend1DamageMultiplicator = 1.0f;

            _friend2DamageMultiplicator = 1.0f;

            _friend3DamageMultiplicator = 1.0f;

            _friend4DamageMultiplicator = 1.0f;

            _availableTreasures.Clear();
        }
    }
}
