/*
 * Plays story dialogues in order as the player reaches their levels. StoryBobble is a single
 * speech bubble and StoryDialogue is a list of bubbles tied to a level. StoryController resumes
 * from the story index saved in the save data. While stories remain, it listens for level changes,
 * and once the level is reached it swaps that listener for StoryView's close event and shows the
 * story. On close it moves to the next story and checks it at once, or stops listening when none
 * are left.
 */
using System;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    // ----- classes -----
    [Serializable]
    public class StoryBobble
    {
        // ----- params -----

        [SerializeField]
        private Sprite _characterSprite = default;

        [SerializeField]
        private String _characterName = default;

        [TextArea(3, 10)]
        [SerializeField]
        private String _dialogue = default;

        // ----- puplic members -----

        public String CharacterName
        {
            get
            {
                return _characterName;
            }
        }

        public Sprite CharacterSprite
        {
            get
            {
                return _characterSprite;
            }
        }

        public String Dialogue
        {
            get
            {
                return _dialogue;
            }
        }
    }

    [Serializable]
    public class StoryDialogue
    {
        // ---- params -----

        [SerializeField]
        private uint _level = default;

        [SerializeField]
        private StoryBobble[] _dialogue = default;

        // ---- public members -----

        public uint Level
        {
            get
            {
                return _level;
            }
        }

        public StoryBobble[] Dialogue
        {
            get
            {
                return _dialogue;
            }
        }
    }

    public class StoryController : Singleton<StoryController>
    {
        // ----- params -----

        [SerializeField]
        private StoryDialogue[] _storyDialogues = default;

        // ----- private members -----

        private int _currentStoryIndex = default;

        // ---- public members -----

        public int CurrentStoryIndex
        {
            get
            {
                return _currentStoryIndex;
            }
        }

        // ----- protected methods -----

        private void OnDestroy()
        {
            if (CombatController.HasInstance)
            {
                CombatController.Instance.OnCurrentLevelChange -= CombatController_OnCurrentLevelChange;
            }
        }

        // ----- public methods -----

        public void Initialize()
        {
            _currentStoryIndex = GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.CurrentStoryIndex;
            // A saved index at or past the end means every story was seen, so nothing is
            // subscribed.
            if (_currentStoryIndex < _storyDialogues.Length)
            {
                CombatController.Instance.OnCurrentLevelChange += CombatController_OnCurrentLevelChange;
                CheckStory();
            }
        }

        // ----- events methods -----

        private void CombatController_OnCurrentLevelChange()
        {
            CheckStory();
        }

        // ----- private methods -----

        private void CheckStory()
        {
            // Callers only reach here while the index is below the array length.
            if (CombatController.Instance.CurrentLevel >= _storyDialogues[_currentStoryIndex].Level)
            {
                // The level listener is removed before showing, so later level changes cannot show
                // the same story again while it is open.
                CombatController.Instance.OnCurrentLevelChange -= CombatController_OnCurrentLevelChange;
                StoryView.Instance.OnStoryClose += StoryView_OnStoryClose;
                StoryView.Instance.Show(_storyDialogues[_currentStoryIndex]);
            }
        }

        // ----- events reactions -----

        private void StoryView_OnStoryClose()
        {
            StoryView.Instance.OnStoryClose -= StoryView_OnStoryClose;
            _currentStoryIndex++;
            if (_currentStoryIndex < _storyDialogues.Length)
            {
                // The listener is added back before CheckStory, so a story shown at once removes it
                // again.
                CombatController.Instance.OnCurrentLevelChange += CombatController_OnCurrentLevelChange;
                CheckStory();
            }
            else
            {
                // C# allows removing a handler that is not subscribed, so this has no effect if
                // CheckStory already removed it.
                CombatController.Instance.OnCurrentLevelChange -= CombatController_OnCurrentLevelChange;
            }
        }
    }
}
