/*
 * Drives an enemy's on-screen reactions: floating hit text and a hit sound when damaged, a timed
 * death sequence, and the spawn visuals when the object is enabled again. Bosses also subscribe to
 * the player's tap damage to set the "Hit" animator flag and play an appearance sound at Start.
 * PlayDie chains delayed calls: the body is hidden after the skeleton easing runs, then the object
 * is destroyed for a boss or deactivated otherwise. A deactivated enemy comes back through
 * OnEnable, which runs PlaySpawn.
 */
using Spine.Unity;
using MovementEffects;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    public class EnemyAnimator : OptimizedBehaviour
    {
        [SerializeField] Animator _animator;
        [SerializeField] ParticleSystem _particles0;
        [SerializeField] ParticleSystem _particles1;
        [SerializeField] ParticleSystem _particles2;
        [SerializeField] ParticleSystem _particles3;
        [SerializeField] bool _isBoss;
        [SerializeField] SkeletonColorEasingAnimation _skeletonAnimation;

        /// <summary>
        /// Starts true so the first OnEnable, which runs when the object first activates, skips
        /// PlaySpawn; only later re-enables, such as after PlayDie deactivates a non-boss, replay
        /// the spawn visuals.
        /// </summary>
        bool _firstTime = true;

        void Start()
        {
            if (_isBoss)
            {
                // Only bosses listen to tap damage; the handler ignores the tap positions and only
                // sets the "Hit" flag.
                Singleton<PlayerController>.Instance.OnTapDamage += HitAnimationBoss;
                GlobalSingleton<AudioController>.Instance.PlayAppearBossSound();
            }
        }

        private void OnDestroy()
        {
            if (_isBoss)
            {
                // The HasInstance guard skips unsubscribing when no PlayerController instance
                // exists anymore, such as when it was destroyed before this boss.
                if (Singleton<PlayerController>.HasInstance)
                    Singleton<PlayerController>.Instance.OnTapDamage -= HitAnimationBoss;
            }
        }

        void HitAnimationBoss(List<Vector2> listVector)
        {
            _animator.SetBool("Hit", true);
        }

        private void OnEnable()
        {
            if (_firstTime)
            {
                _firstTime = false;
                return;
            }
            PlaySpawn();
        }

        public void PlayTakeDamage(BigInteger damage)
        {
            // The BigInteger is turned into a suffixed string first, and the boss flag is passed
            // on to the hit-text effect along with this component.
            var text = damage.FormatWithSuffix();
            Singleton<EffectController>.Instance.EffectHitText(this, text, _isBoss);
            GlobalSingleton<AudioController>.Instance.PlayRandomHitSound();
        }

        public void PlaySpawn()
        {
            _animator.gameObject.SetActive(true);
            // The skeleton tint goes back to white so a re-enabled enemy starts untinted.
            _skeletonAnimation.GetComponent<SkeletonAnimator>().Skeleton.SetColor(Color.white);
            // Stops the particles that PlayDie started, so they do not keep playing on the revived
            // enemy.
            _particles0.Stop();
            if(!_isBoss)
                _particles1.Play();
        }        

        public void PlayDie()
        {

            // The "playSpawn" trigger fires here and again once the easing ends.
            _animator.SetTrigger("playSpawn");
            _skeletonAnimation.Play();
            _particles0.Play();

            if (_isBoss)
            {
                _particles2.Play();
                _particles3.Play();
            }

            // The outer delay equals the easing duration. Bosses hide their body at once; others
            // hide it 0.2 s later. The inner delay is the first particle system's main duration,
            // counted from the end of the easing.
            Timing.CallDelayed(_skeletonAnimation.Duration, () =>
            {
                _animator.SetTrigger("playSpawn");

                if (_isBoss)
                    _animator.gameObject.SetActive(false);
                else
                    Timing.CallDelayed(.2f, () => _animator.gameObject.SetActive(false));
                    
                Timing.CallDelayed(_particles0.main.duration, () =>
                {
                    // A destroyed boss runs OnDestroy, which removes its tap-damage handler. Other
                    // enemies are only deactivated, so a later enable brings them back through
                    // PlaySpawn.
                    if (_isBoss)
                        Destroy(gameObject);
                    else
                        gameObject.SetActive(false);
                });
            });
        }
    }
}
