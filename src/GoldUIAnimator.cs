/*
 * Moves a UI coin from a random point near _initialPos to _objective, then hides its parent object
 * and invokes the callback passed to EnabledEffect.
 */
namespace com.RalleVel.RabbitsVsMutants
{
    using UnityEngine;
    public class GoldUIAnimator : OptimizedBehaviour
    {
        [SerializeField] private MoveToEasingAnimation _animator = null;
        [SerializeField] private Vector3 _objective;
        [SerializeField] private Vector3 _initialPos;

        private System.Action _onEnd;

        public void EnabledEffect(System.Action OnEnd)
        {
            Debug.Log("Hello");
            _onEnd = OnEnd;
            Vector3 startPos = Vector3.zero;
            // Integer Random.Range excludes its upper bound, so x varies by -20..19 and y by
            // -30..29.
            startPos.x = _initialPos.x + Random.Range(-20, 20);
            startPos.y = _initialPos.y + Random.Range(-30, 30);

            _animator.SetStartPosition(startPos);
            _animator.SetEndPosition(_objective);
            _animator.Play();
            _animator.OnEnd += Animator_OnEnd;
        }

        private void Animator_OnEnd(IEffectable obj)
        {
            _animator.OnEnd -= Animator_OnEnd;
            // The parent, not this object, is deactivated.
            gameObject.transform.parent.gameObject.SetActive(false);
            _onEnd.Invoke();
        }

        private void OnDestroy()
        {
            _animator.OnEnd -= Animator_OnEnd;
        }
    }
}
