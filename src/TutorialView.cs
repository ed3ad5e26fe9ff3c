/*
 * Shows the tutorial: a tap hint panel and a sequence of step images driven by TutorialController.
 * If the tutorial is unfinished, Initialize shows the panel and the current step image and
 * subscribes to the controller events, the player's tap damage and the end of the first step
 * animation. EffectTutorial plays the step animation, and ChangeSprite swaps in the image for the
 * new step when that animation ends. HideTapTutorial hides the hint after enough taps, and
 * FinishTutorial hides the images and moves the canvas sorting order.
 */
using System.Collections.Generic;
using MovementEffects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.RabbitsVsMutants
{
    public class TutorialView : Singleton<TutorialView>
    {
        [SerializeField]
        private SequenceEasingAnimation _nextStepAnimation = default;

        [SerializeField]
        private EasingAnimation _firstNextStepAnimation = default;

        [SerializeField]
        private List<Sprite> _tutorialSprites = default;

        [SerializeField]
        private int _maxTapTutorial = default;

        [SerializeField]
        private Image _stepImage = default;

        [SerializeField]
        private RectTransform _handTutorial = default;

        [SerializeField]
        private Transform _tutorialImagesPanel = default;

        [SerializeField]
        private Transform _tutorialPanel = default;
        public int MaxTapTutorial 
        {
            get
            {
                return _maxTapTutorial;
            }
            set
            {
                _maxTapTutorial = value;
            }
        }

        private void OnDestroy()
        {
            if (TutorialController.HasInstance)
            {
                TutorialController.Instance.OnTapTutorial -= EffectTutorial;
                TutorialController.Instance.OnFinishImagesTutorial -= FinishTutorial;
                _firstNextStepAnimation.OnEnd -= ChangeSprite;
            }

            if (PlayerController.HasInstance)
            {
                PlayerController.Instance.OnTapDamage -= HideTapTutorial;
            }
        }

        // ----- public methods -----
        public void Initialize()
        {
            if (TutorialController.Instance.CurrentTutorialStep < TutorialController.Instance.MaxStepTutorial)
            {
                _tutorialPanel.gameObject.SetActive(true);
                // The sprite list is indexed by step, so it needs an entry for every step below
                // MaxStepTutorial.
                _stepImage.sprite = _tutorialSprites[TutorialController.Instance.CurrentTutorialStep];
                TutorialController.Instance.OnTapTutorial += EffectTutorial;
                TutorialController.Instance.OnFinishImagesTutorial += FinishTutorial;
                PlayerController.Instance.OnTapDamage += HideTapTutorial;               
                // The image is swapped only when this animation ends, so the new step appears
                // after the transition.
                _firstNextStepAnimation.OnEnd += ChangeSprite;
            }
            else
            {
                _tutorialImagesPanel.gameObject.SetActive(false);
            }
        }

        private void EffectTutorial()
        {
            // A step above the maximum hides the image instead of animating it.
            if (TutorialController.Instance.CurrentTutorialStep <= TutorialController.Instance.MaxStepTutorial)
            {
                _nextStepAnimation.Play();
            }
            else
            {
                _stepImage.gameObject.SetActive(false);
            }
        }

        private void HideTapTutorial(List<Vector2> taps)
        {
            // Compares the player's total taps with MaxTapTutorial; once reached, the handler
            // removes itself so the check no longer runs.
            if (MaxTapTutorial <= PlayerController.Instance.TotalTaps)
            {
                PlayerController.Instance.OnTapDamage -= HideTapTutorial;
                _tutorialPanel.gameObject.SetActive(false);
            }
        }

        private void FinishTutorial()
        {
            TutorialController.Instance.OnFinishImagesTutorial -= FinishTutorial;
            _tutorialImagesPanel.gameObject.SetActive(false);
            // Changes the sorting order of the Canvas on this same object once the images are
            // gone.
            gameObject.GetComponent<Canvas>().sortingOrder = 1;
        }

        private void ChangeSprite(IEffectable animation)
        {
            // The guard keeps the sprite index within the steps the tutorial shows.
            if (TutorialController.Instance.CurrentTutorialStep < TutorialController.Instance.MaxStepTutorial)
            {
                _stepImage.sprite = _tutorialSprites[TutorialController.Instance.CurrentTutorialStep];
            }

        }
    }
}
