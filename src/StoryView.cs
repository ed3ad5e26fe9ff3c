/*
 * Shows a StoryDialogue one bubble at a time and types each text a character at a time in a MEC
 * coroutine. Show opens the panel at bubble 0. SetBubble sets the portrait and name and restarts
 * WriteText. Next, called from input, either completes the current text at once or moves to the
 * next bubble. After the last bubble, Hide closes the panel and raises OnStoryClose. The
 * _storyStarted and _storyEnded flags keep Next in step with the coroutine.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MovementEffects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.RabbitsVsMutants
{
    // ----- class -----

    public class StoryView : Singleton<StoryView>
    {
        // ----- events -----

        public event Action OnStoryClose;

        // ----- params -----
        
        [SerializeField]
        private RectTransform _storyPanel = default;

        [SerializeField]
        private Image _characterImage = default;

        [SerializeField]
        private TMP_Text _characterNameText = default;

        [SerializeField]
        private TMP_Text _dialogueText = default;

        [SerializeField]
        private float _startDelay = 0.2f;

        /// <summary>
        /// Each character waits a random time between min and max; a 40-character line at 0.15 to
        /// 0.25 s takes about 6 to 10 s.
        /// </summary>
        [SerializeField]
        private float _minTimeLapse = 0.15f;

        [SerializeField]
        private float _maxTimeLapse = 0.25f;

        // ----- private members -----

        private StoryDialogue _storyDialogue = default;

        private int _currentDialogueIndex = default;

        /// <summary>
        /// Set once the first typing begins and never cleared, so Next is ignored only before that
        /// point.
        /// </summary>
        private bool _storyStarted = default;

        /// <summary>
        /// Cleared when each WriteText starts and set when typing finishes or Next completes it;
        /// the typing loop checks it to stop early.
        /// </summary>
        private bool _storyEnded = default;

        private bool _storyClosed = default;

        private CoroutineHandle _writeTextHandle = default;

        // ----- public methods -----

        public void Show(StoryDialogue storyDialogue)
        {
            _storyDialogue = storyDialogue;
            _currentDialogueIndex = 0;
            _storyPanel.gameObject.SetActive(true);
            // The dialogue must have at least one bubble, because index 0 is read directly.
            SetBubble(_storyDialogue.Dialogue[_currentDialogueIndex]);
        }

        private void SetBubble(StoryBobble bobble)
        {
            _characterImage.sprite = bobble.CharacterSprite;
            _characterNameText.text = bobble.CharacterName;
            // Each bubble stops the previous bubble's typing coroutine and starts its own.
            Timing.KillCoroutines(_writeTextHandle);
            _writeTextHandle = Timing.RunCoroutine(WriteText());
        }

        private void NextBobble()
        {
            _currentDialogueIndex++;
            if (_currentDialogueIndex < _storyDialogue.Dialogue.Length)
            {
                AudioController.Instance.PlayOpenButtonSound();
                SetBubble(_storyDialogue.Dialogue[_currentDialogueIndex]);
            }
            else
            {
                Hide();
            }
        }

        // ----- coroutines -----

        private IEnumerator<float> WriteText()
        {
            // If Next runs during the start delay, it sets this back to true. The loop then stops
            // before typing, and the full text set by Next stays shown.
            _storyEnded = false;
            if (_startDelay > 0.0f)
            {
                yield return Timing.WaitForSeconds(_startDelay);
            }
            _storyStarted = true;
            StringBuilder currentText = new StringBuilder();
            var text = _storyDialogue.Dialogue[_currentDialogueIndex].Dialogue;
            for (int i = 0; i < text.Length; i++)
            {
                if (_storyEnded)
                {
                    break;
                }

                currentText.Append(text[i]);
                // The whole built string is assigned every step, so the label always shows the
                // text typed so far.
                _dialogueText.text = currentText.ToString();
                yield return Timing.WaitForSeconds(UnityEngine.Random.Range(_minTimeLapse, _maxTimeLapse));
            }
            // Marks typing done, so the next Next call moves on instead of completing the text.
            _storyEnded = true;
        }

        // ----- events reactions -----

        private void Hide()
        {
            // OnStoryClose fires after the panel hides, so the listener can open the next story
            // at once.
            AudioController.Instance.PlayCloseButtonSound();
            _storyPanel.gameObject.SetActive(false);
            OnStoryClose?.Invoke();
        }

        public void Next()
        {
            if (_storyStarted && !_storyClosed)
            {
                if (_storyEnded)
                {
                    NextBobble();
                }
                else
                {
                    // The full line is written at once, which also stops the coroutine at its next
                    // check of _storyEnded.
                    _dialogueText.text = string.Format("{0}", _storyDialogue.Dialogue[_currentDialogueIndex].Dialogue);
                    _storyEnded = true;
                    AudioController.Instance.PlayOpenButtonSound();
                }
            }
        }
    }
}
