/*
 * Collects the screen positions of new touches for the current frame, skipping touches that the
 * EventSystem raycasts hit. The first read of Taps in a frame builds the list, and later reads in
 * that frame return the same list.
 */
namespace com.RalleVel.RabbitsVsMutants
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class TapInputController : Singleton<TapInputController>
    {
        /// <summary>
        /// Only the first this-many touches are examined each frame: 7 fingers with the default 5
        /// check touches 0 to 4.
        /// </summary>
        [SerializeField] private int _tapsPerFrame = 5;

        private int _lastFrameCheck;
        private List<Vector2> _taps;
        public List<Vector2> Taps { get { SetTaps(); return _taps; } }

        private void SetTaps()
        {
            var currentFrame = Time.frameCount;
            if (currentFrame > _lastFrameCheck)
            {
                _taps = new List<Vector2>();
                if (Input.touches.Length > 0)
                {
                    var data = new PointerEventData(EventSystem.current);
                    var touchCount = Mathf.Min(Input.touches.Length, _tapsPerFrame);
                    for (int i = 0; i < touchCount; i++)
                    {
                        // Only touches that began this frame count, so a held finger does not
                        // repeat taps.
                        if (Input.touches[i].phase == TouchPhase.Began)
                        {
                            data.position = Input.touches[i].position;
                            var results = new List<RaycastResult>();
                            // Any hit reported by the EventSystem raycasters drops the touch.
                            EventSystem.current.RaycastAll(data, results);
                            if (results.Count == 0)
                            {
                                _taps.Add(Input.touches[i].position);
                            }
                        }
                    }
                }
                _lastFrameCheck = currentFrame;
            }
        }
    }
}
