/*
 * Restarts the floating text's three easing animations each time the pooled text object is
 * enabled, then deactivates the object once the movement animation's Duration has passed.
 */
using MovementEffects;
using TMPro;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    public class EffectTextAnimator : OptimizedBehaviour
    {
        [SerializeField] private EasingAnimation _spawnTextAnimation = null;
        [SerializeField] private EasingAnimation _spawnMoveAnimation = null;
        [SerializeField] private TextColorEasingAnimation _spawnAlphaAnimation = null;

        #region Monobehaviour

        private void OnEnable()
        {
            PlayTap();
        }

        #endregion Monobehaviour

        private void PlayTap()
        {
            gameObject.SetActive(true);

            _spawnTextAnimation.Play();
            _spawnMoveAnimation.Play();
            _spawnAlphaAnimation.Play();

            // The delay uses only the movement animation's Duration.
            Timing.CallDelayed(_spawnMoveAnimation.Duration, () =>
            {
                gameObject.SetActive(false);
            });
        }
    }
}
