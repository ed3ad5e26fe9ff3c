/*
 * Tracks the tutorial step, loaded from save data, and reports progress through two events.
 * NextStepTutorial raises OnFinishImagesTutorial when the step reaches the maximum and
 * OnTapTutorial otherwise. Initialize raises the finish event if the saved step is already at or
 * past the maximum, so listeners must be attached before it runs.
 */
using System;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;
namespace com.RalleVel.RabbitsVsMutants
{
    public class TutorialController : Singleton<TutorialController>
    {
        [SerializeField]
        private int _maxStepTutorial = default;

        private int _currentTutorialStep;

        public event Action OnTapTutorial;

        public event Action OnFinishImagesTutorial;

        // ----- public methods -----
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

        public int MaxStepTutorial
        {
            get
            {
                return _maxStepTutorial;
            }
            set
            {
                _maxStepTutorial = value;
            }
        }

        public void Initialize()
        {
            CurrentTutorialStep = GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.CurrentTutorialStep;
            // Handlers added after this call will not see this event.
            if(_currentTutorialStep >= MaxStepTutorial)
            {
                OnFinishImagesTutorial?.Invoke();
            }
        }

        public void NextStepTutorial()
        {
            _currentTutorialStep++;
            // Only an exact match finishes. With a maximum of 3, going from step 2 to 3 finishes,
            // but going from 3 to 4 raises OnTapTutorial again.
            if(_currentTutorialStep == MaxStepTutorial)
            {                
                OnFinishImagesTutorial?.Invoke();                
            }
            else
            {
                OnTapTutorial?.Invoke();
            }


        }
    }
}
