/*
 * Runs a bonus character that shows up after a random delay, crosses the screen a set number of
 * times, and pays a reward when tapped. Initialize works out the visible left and right edges,
 * loads the saved tap count, schedules the first appearance and hides the object. WakeUp places it
 * off the left edge and registers it with UpdateManager, so Tick runs every frame. Tick first
 * tests taps against the hitbox, then reverses at the edges while turns remain, and finally lets
 * it walk off screen. Kill unregisters it, hides it and schedules the next appearance, so the
 * cycle repeats.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using MovementEffects;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    // ----- class -----

    public class RabbitcornController : Singleton<RabbitcornController>, ITickable
    {
        // ----- consts -----

        private const float WIDTH = 4.5f;

        private const float HEIGHT = 3.7f;

        /// <summary>
        /// CENTER_X and CENTER_Y are half of WIDTH and HEIGHT (4.5 / 2 = 2.25, 3.7 / 2 = 1.85).
        /// Tick subtracts them from the position, so the hitbox rect is centred on the transform.
        /// </summary>
        private const float CENTER_X = 2.25f;

        private const float CENTER_Y = 1.85f;

        // ----- params -----

        [SerializeField]
        private float _minApparitionTime = default;

        [SerializeField]
        private float _maxApparitionTime = default;

        /// <summary>
        /// Tick compares this with Random.value, which lies in [0, 1], so it acts as the
        /// probability that a tap opens the video offer instead of paying at once.
        /// </summary>
        [SerializeField]
        private float _adverChances = default;

        [SerializeField]
        private float _normalMoneyMultiplier = default;

        [SerializeField]
        private float _adverMoneyMultiplier = default;

        [SerializeField]
        private float _speed = default;

        [SerializeField]
        private float _minYLane = default;

        [SerializeField]
        private float _maxYLane = default;

        /// <summary>
        /// Number of edge reversals before the character stops turning and leaves.
        /// </summary>
        [SerializeField]
        private int _turns = default;

        [SerializeField]
        private Sprite _rabbitcornSprite = default;

        // ----- public members -----

        public int TotalRabbitcorn
        {
            get
            {
                return _totalRabbitcorn;
            }
        }

        // ----- private members -----

        private float _left = default;

        private float _right = default;

        /// <summary>
        /// Set to _turns on each WakeUp and lowered by one at every reversal in Tick.
        /// </summary>
        private int _turnsLeft = 0;

        /// <summary>
        /// Flips together with the 180 degree rotation; Tick reads it to decide which screen edge
        /// to test.
        /// </summary>
        private bool _goToLeft = false;

        private CoroutineHandle _wakeUpCoroutine = default;

        private int _totalRabbitcorn = default;

        // ----- screen params -----

        [Header("Screen texts")]
        [SerializeField]
        private string _screenTitle = "Rabbitcorn!";

        [SerializeField]
        private string _screenUpperText = "Rabbitcorn wants to help to you with a great reward!";

        [SerializeField]
        private string _screenBottomText = "Do you want to watch a video and get the reward?";

        [SerializeField]
        private string _screenConfirmButtomText = "Ok";

        [SerializeField]
        private string _screenCancelButtomText = "Skip";

        // ----- public methods -----

        public void Initialize()
        {
            // orthographicSize is half the view height in world units, so this gives pixels per
            // unit. For example, 1920 px and size 5 give 192 px per unit, and a 1080 px wide
            // screen then gives a half width of 1080 / 192 / 2 = 2.8125 units.
            float pixelPerUnit = Screen.height / Camera.main.orthographicSize / 2.0f;
            float halfWidth = (Screen.width / pixelPerUnit) / 2.0f;
            _left = -halfWidth;
            _right = halfWidth;
            _totalRabbitcorn = GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.TotalRabbitcorn;
            // The object is hidden at once and stays inactive until the delayed WakeUp runs.
            SetNextApparition();
            gameObject.SetActive(false);
        }

        // ----- protected methods -----

        private void OnDestroy()
        {
            if (_wakeUpCoroutine != null)
            {
                Timing.KillCoroutines(_wakeUpCoroutine);
            }

            // The manager is only touched if it still exists during teardown.
            if (UpdateManager.HasInstance)
            {
                UpdateManager.Instance.Remove(this);
            }
        }

        // ----- private methods -----

        private void SetNextApparition()
        {
            // The delay is drawn between the min and max times; the handle is kept so OnDestroy
            // can stop a pending wake-up.
            _wakeUpCoroutine = Timing.CallDelayed(UnityEngine.Random.Range(_minApparitionTime, _maxApparitionTime), WakeUp);
        }

        private void WakeUp()
        {
            _turnsLeft = _turns;
            // Starts 2 units beyond the left edge on a random lane between the min and max Y, so
            // it walks into view.
            Transform.position = new Vector3(_left - 2.0f, UnityEngine.Random.Range(_minYLane, _maxYLane), -5.0f);
            gameObject.SetActive(true);
            // Registering with UpdateManager is what starts the Tick calls; Kill removes it again.
            UpdateManager.Instance.Add(this);
        }

        private void Kill()
        {
            if (UpdateManager.HasInstance)
            {
                UpdateManager.Instance.Remove(this);
            }
            gameObject.SetActive(false);
            SetNextApparition();
        }

        // ----- Unity Interface ------

        public void Tick(float realDeltaTime)
        {
            // Rect takes its bottom-left corner, which is why the half sizes are subtracted from
            // the position.
            Rect rabbitcornHitbox = new Rect(Transform.position.x - CENTER_X, Transform.position.y - CENTER_Y, WIDTH, HEIGHT);
            var taps = TapInputController.Instance.Taps;
            for (int i = 0; i < taps.Count; i++)
            {
                // Taps are in screen pixels and are converted to world space first; Contains tests
                // only x and y.
                if (rabbitcornHitbox.Contains(Camera.main.ScreenToWorldPoint(taps[i])))
                {
                    // The counter stops at int.MaxValue so it cannot overflow, and the
                    // achievements are reported only when it actually grows.
                    if (_totalRabbitcorn < int.MaxValue)
                    {
                        _totalRabbitcorn++;
                        SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.UnlockAchievement("achievement_rabbitcorn");
                        SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IncrementAchievementByCurrentSteps("achievement_barely_friends", _totalRabbitcorn);
                        SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IncrementAchievementByCurrentSteps("achievement_best_friends", _totalRabbitcorn);
                    }
                    
                    // The ad path only passes the reward to the confirm view; the normal path pays
                    // it straight away.
                    if (UnityEngine.Random.value < _adverChances)
                    {
                        BigInteger reward = BigInteger.Multiply(_adverMoneyMultiplier, ProgressionController.Instance.EnemiesReward);
                        ConfirmVideoView.Instance.Show(_screenTitle, _screenUpperText, _screenBottomText, reward, PlayerController.MoneyChangeReason.AdverRabbitcorn, AnalyticsController.AD_REWARD_RABBITCORN, _screenConfirmButtomText, _screenCancelButtomText, _rabbitcornSprite);
                    }
                    else
                    {
                        BigInteger reward = BigInteger.Multiply(_normalMoneyMultiplier, ProgressionController.Instance.EnemiesReward);
                        PlayerController.Instance.AddMoney(reward, PlayerController.MoneyChangeReason.Rabbitcorn);
                    }
                    AudioController.Instance.PlayGetRewardSound();
                    // Only the first tap that hits counts. Returning skips the movement code for
                    // this frame after Kill.
                    Kill();
                    return;
                }
            }

            // Example with _turns = 2: it moves right and flips at the right edge (1 left), then
            // flips at the left edge (0 left), and then leaves to the right.
            if (_turnsLeft > 0)
            {
                if ((_goToLeft && Transform.position.x <= _left) || (!_goToLeft && Transform.position.x >= _right))
                {
                    Transform.Rotate(0.0f, 180.0f, 0.0f);
                    _goToLeft = !_goToLeft;
                    _turnsLeft--;
                }
            }
            else
            {
                // After the last turn it must pass 6 units beyond the edge before Kill, so it is
                // fully off screen.
                if ((_goToLeft && Transform.position.x <= _left - 6.0f) || (!_goToLeft && Transform.position.x >= _right + 6.0f))
                {
                    Kill();
                    return;
                }
            }
            // Transform.right turns with the 180 degree rotation, so the same line moves the
            // character either way.
            Transform.position += Transform.right * _speed * Time.deltaTime;
        }
    }
}
