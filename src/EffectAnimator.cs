/*
 * Plays a pooled tap particle burst each time the object is enabled, then stops it and deactivates
 * the object once the particle system's main duration has passed.
 */
using MovementEffects;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    public class EffectAnimator : OptimizedBehaviour
    {
        [SerializeField] private ParticleSystem _particleTap = null;

        #region Monobehaviour

        private void OnEnable()
        {
            PlayTap();
        }

        #endregion Monobehaviour

        private void PlayTap()
        {
            _particleTap.Play();

            Timing.CallDelayed(_particleTap.main.duration, () =>
            {
                _particleTap.Stop();

                gameObject.SetActive(false);
            });
        }
    }
}
