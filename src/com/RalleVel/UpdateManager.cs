/*
 * Three managers give registered components per-frame callbacks from a single MonoBehaviour each,
 * one for FixedUpdate, one for LateUpdate and one for Update, with the same logic. Add only queues
 * a component, and the queue is merged into the live list at the start of the next frame, skipping
 * nulls and entries already present. Remove nulls a live slot instead of shrinking the list, and
 * those null slots are purged after the frame's ticks finish. Each tick receives the wall-clock
 * seconds since the previous frame, taken from DateTime.Now.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel {
    public class FixedUpdateManager : Singleton<FixedUpdateManager> {
        [SerializeField] private List<IFixedTickable> _componentsList = new List<IFixedTickable>();

        /// <summary>
        /// Pending registrations: anything added during a tick waits here until the next
        /// FixedUpdate.
        /// </summary>
        private List<IFixedTickable> _addList = new List<IFixedTickable>();
        private DateTime _lastUpdateDateTime;

        public void Add(IFixedTickable component) {
            _addList.Add(component);
        }

        public void Remove(IFixedTickable component) {
            // A live entry is nulled in place, so the running loop's indices stay valid and the
            // entry is not ticked again. A pending entry is dropped from the queue, one copy per
            // call.
            if (_componentsList.Contains(component)) {
                _componentsList[_componentsList.IndexOf(component)] = null;
            } else if (_addList.Contains(component)) {
                _addList.Remove(component);
            }
        }

        void Start() {
            _lastUpdateDateTime = DateTime.Now;
        }

        void FixedUpdate() {
            foreach (IFixedTickable item in _addList) {
                // The Contains check makes double registration harmless: a component queued twice,
                // or already live, still ticks once per frame.
                if (item != null && !_componentsList.Contains(item)) {
                    _componentsList.Add(item);
                }
            }

            _addList.Clear();

            // This is wall-clock time, so it ignores Time.timeScale and includes any time spent
            // paused. The first frame measures from Start.
            float realDeltaTime = (float)DateTime.Now.Subtract(_lastUpdateDateTime).TotalSeconds;
            _lastUpdateDateTime = DateTime.Now;

            List<IFixedTickable> delete = new List<IFixedTickable>();
            // By index: a Remove during a tick nulls a slot, which would end a foreach.
            for (int i = 0; i < _componentsList.Count; i++) {
                IFixedTickable item = _componentsList[i];
                if (item != null) {
                    item.FixedTick(realDeltaTime);
                } else {
                    delete.Add(item);
                }
            }

            // Each collected entry is null, and List.Remove drops the first null per call, so one
            // call per collected slot clears them all.
            foreach (IFixedTickable item in delete) {
                _componentsList.Remove(item);
            }
        }
    }

    /// <summary>
    /// Same scheme as FixedUpdateManager, driven from LateUpdate and calling LateTick.
    /// </summary>
    public class LateUpdateManager : Singleton<LateUpdateManager> {
        [SerializeField] private List<ILateTickable> _componentsList = new List<ILateTickable>();

        private List<ILateTickable> _addList = new List<ILateTickable>();
        private DateTime _lastUpdateDateTime;

        public void Add(ILateTickable component) {
            _addList.Add(component);
        }

        public void Remove(ILateTickable component) {
            if (_componentsList.Contains(component)) {
                _componentsList[_componentsList.IndexOf(component)] = null;
            } else if (_addList.Contains(component)) {
                _addList.Remove(component);
            }
        }

        void Start() {
            _lastUpdateDateTime = DateTime.Now;
        }

        void LateUpdate() {
            foreach (ILateTickable item in _addList) {
                if (item != null && !_componentsList.Contains(item)) {
                    _componentsList.Add(item);
                }
            }

            _addList.Clear();

            float realDeltaTime = (float)DateTime.Now.Subtract(_lastUpdateDateTime).TotalSeconds;
            _lastUpdateDateTime = DateTime.Now;

            List<ILateTickable> delete = new List<ILateTickable>();
            // By index: a Remove during a tick nulls a slot, which would end a foreach.
            for (int i = 0; i < _componentsList.Count; i++) {
                ILateTickable item = _componentsList[i];
                if (item != null) {
                    item.LateTick(realDeltaTime);
                } else {
                    delete.Add(item);
                }
            }

            foreach (ILateTickable item in delete) {
                _componentsList.Remove(item);
            }
        }
    }

    /// <summary>
    /// Same scheme, driven from Update. CombatController and PlayerController register here.
    /// </summary>
    public class UpdateManager : Singleton<UpdateManager> {
        [SerializeField] private List<ITickable> _componentsList = new List<ITickable>();

        private List<ITickable> _addList = new List<ITickable>();
        private DateTime _lastUpdateDateTime;

        public void Add(ITickable component) {
            _addList.Add(component);
        }

        public void Remove(ITickable component) {
            if (_componentsList.Contains(component)) {
                _componentsList[_componentsList.IndexOf(component)] = null;
            } else if (_addList.Contains(component)) {
                _addList.Remove(component);
            }
        }

        void Start() {
            _lastUpdateDateTime = DateTime.Now;
        }

        void Update() {
            foreach (ITickable item in _addList) {
                if (item != null && !_componentsList.Contains(item)) {
                    _componentsList.Add(item);
                }
            }

            _addList.Clear();

            float realDeltaTime = (float)DateTime.Now.Subtract(_lastUpdateDateTime).TotalSeconds;
            _lastUpdateDateTime = DateTime.Now;

            List<ITickable> delete = new List<ITickable>();
            // By index: a Remove during a tick nulls a slot, which would end a foreach.
            for (int i = 0; i < _componentsList.Count; i++) {
                ITickable item = _componentsList[i];
                if (item != null) {
                    item.Tick(realDeltaTime);
                } else {
                    delete.Add(item);
                }
            }

            foreach (ITickable item in delete) {
                _componentsList.Remove(item);
            }
        }
    }
}
