/*
 * Friend is an ally prefab that holds inspector-set data: a key, sprites, names, a description and
 * three treasures, all exposed read-only. FriendState is the serializable saved record for one
 * ally: an unlock flag, a slot number, a level and three treasure flags. It also carries a
 * non-serialized link to the Friend in use. FriendsController looks up each state by the prefab's
 * Key and fills in that link at runtime.
 */
using UnityEngine;
using System;

namespace com.RalleVel.RabbitsVsMutants
{
    public class Friend : MonoBehaviour
    {
        /// <summary>
        /// FriendsController.Initialize passes this value to the save data to fetch the ally's
        /// state.
        /// </summary>
        [SerializeField] string _key;
        [SerializeField] Sprite _icon;
        [SerializeField] Sprite _cardSprite;
        [SerializeField] string _name;
        [SerializeField] string _shortName;
        [SerializeField, TextArea(3, 10)] string _description;

        [SerializeField] Treasure _treasure1;
        [SerializeField] Treasure _treasure2;
        [SerializeField] Treasure _treasure3;

        public string Key { get { return _key; } }
        public Sprite Icon { get { return _icon; } }
        public string Name { get { return _name; } }
        public string ShortName { get { return _shortName; } }
        public string Description { get { return _description; } }

        public Sprite CardSprite { get { return _cardSprite; } }
        public Treasure Treasure1 { get { return _treasure1; } }
        public Treasure Treasure2 { get { return _treasure2; } }
        public Treasure Treasure3 { get { return _treasure3; } }
    }

    [Serializable]
    public class FriendState
    {
        /// <summary>
        /// This reference is not saved. It is filled in after loading, with the spawned instance
        /// for a slotted ally or the prefab itself for an unslotted one, and Reset sets it to null.
        /// </summary>
        [NonSerialized]
        private Friend _friend;
        [SerializeField] private bool _unlocked;
        /// <summary>
        /// Values 1 to 4 name the slot the ally stands in; 0 means not placed, and on load any
        /// other value is changed to 0.
        /// </summary>
        [SerializeField] private int _slot;
        /// <summary>
        /// Defaults to 1, the same value Reset restores.
        /// </summary>
        [SerializeField] private int _level = 1;
        /// <summary>
        /// When a flag is true, the matching treasure is registered with TreasuresController under
        /// this ally's slot each time the ally is placed.
        /// </summary>
        [SerializeField] private bool _hasTreasure1;
        [SerializeField] private bool _hasTreasure2;
        [SerializeField] private bool _hasTreasure3;

        public Friend Friend { get => _friend; set => _friend = value; }
        public bool Unlocked { get => _unlocked; set => _unlocked = value; }
        public int Slot { get => _slot; set => _slot = value; }
        public int Level { get => _level; set => _level = value; }
        public bool HasTreasure1 { get => _hasTreasure1; set => _hasTreasure1 = value; }
        public bool HasTreasure2 { get => _hasTreasure2; set => _hasTreasure2 = value; }
        public bool HasTreasure3 { get => _hasTreasure3; set => _hasTreasure3 = value; }
    }
}
