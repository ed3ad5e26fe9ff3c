/*
 * Animates one coin from a random point around _initialPos to the fixed _objective, and when the
 * move ends deactivates the coin and runs the callback given to EnabledEffect.
 */
namespace com.RalleVel.RabbitsVsMutants
{
    using UnityEngine;
    public class GoldAnimator : OptimizedBehaviour
    {
        [SerializeField] private MoveToEasingAnimation _animator = null;
        [SerializeField] private Vector3 _objective;
        [SerializeField] private Vector3 _initialPos;
        public Vector3 InitialPos
        {
            get { return _initialPos; }
            set { _initialPos = value; }
        }
        private System.Action _onEnd;

        public void EnabledEffect(System.Action OnEnd, bool isRabbitCorn)
        {
            _onEnd = OnEnd;
            // z stays 0; normal coins start within 2 units either side of _initialPos.x,
            // Rabbitcorn coins 6 to 7 units left of it, and all within 4 units vertically.
            Vector3 startPos = Vector3.zero;
            if (!isRabbitCorn)
            {
                startPos.x = _initialPos.x + Random.Range(-2f, 2f);
            }
            else
            {
                startPos.x = _initialPos.x + Random.Range(-7f, -6f);
            }
            startPos.y = _initialPos.y + Random.Range(-4f, 4f);
            _animator.SetStartPosition(startPos);
            _animator.SetEndPosition(_objective);
            _animator.Play();
            // The handler is attached on each activation and detaches itself when it fires, so
            // repeated activations do not stack handlers.
            _animator.OnEnd += Animator_OnEnd;
        }

        private void Animator_OnEnd(IEffectable obj)
        {
            _animator.OnEnd -= Animator_OnEnd;
            gameObject.SetActive(false);
            _onEnd.Invoke();
        }

        private void OnDestroy()
        {
            _animator.OnEnd -= Animator_OnEnd;
        }
    }
}
