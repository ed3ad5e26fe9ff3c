/*
 * Chooses the live stage prefab from the current combat level and cycles through the list.
 * Initialize sets the first stage and then recomputes it on every level change. A new index
 * destroys the old instance, creates the new one, unlocks the matching season achievement and
 * raises OnStageChange.
 */
using System;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    // ----- class -----

    public class StagesController : Singleton<StagesController>
    {
        // ----- params -----

        [SerializeField]
        private Stage[] _stagesPrefabs = default;

        [SerializeField]
        private byte _stageChangeLevelInterval = default;

        // ----- public members -----

        public Stage CurrentStage
        {
            get
            {
                return _currentStage;
            }
        }

        // ----- events -----

        public event Action OnStageChange;

        // ----- private members -----

        private Stage _currentStage = default;

        /// <summary>
        /// Starts at -1, so the first SetStage always creates a stage.
        /// </summary>
        private int _currentStageIndex = -1;

        // ----- public methods -----

        public void Initialize()
        {
            SetStage();
            CombatController.Instance.OnCurrentLevelChange += CombatController_OnCurrentLevelChange;
        }

        // ----- events methods -----

        private void CombatController_OnCurrentLevelChange()
        {
            SetStage();
        }

        // ----- private methods -----

        private void SetStage()
        {
            // Example with interval 10 and 4 prefabs: levels 1 to 10 give 0, levels 11 to 20 give
            // 1, and level 41 gives (40 / 10) % 4 = 0, back to the first stage.
            int newStageIndex = (int)(((CombatController.Instance.CurrentLevel - 1u) / _stageChangeLevelInterval) % _stagesPrefabs.Length);
            if (newStageIndex != _currentStageIndex)
            {
                if (_currentStage != null)
                {
                    Destroy(_currentStage.gameObject);
                }

                _currentStageIndex = newStageIndex;
                _currentStage = Instantiate(_stagesPrefabs[_currentStageIndex]);
                // Index 0 has no achievement. Because the index cycles, these unlocks run again on
                // each later cycle.
                switch(newStageIndex)
                {
                    case 1:
                        SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.UnlockAchievement("achievement_summer");
                        break;
                    case 2: 
                        SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.UnlockAchievement("achievement_autumn");
                        break;
                    case 3:
                        SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.UnlockAchievement("achievement_winter");
                        break;
                }
                // Raised only when the stage really changed.
                OnStageChange?.Invoke();
            }
        }
    }
}
