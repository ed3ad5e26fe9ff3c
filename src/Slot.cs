/*
 * Places an object relative to the left or right screen edge when it wakes, so layouts follow the
 * screen width. SetPosition is an inspector button that does the reverse and stores the current
 * position as an edge offset, measured against a fixed 1080 by 1920 reference screen.
 */
using UnityEngine;
using EasyEditor;

namespace com.RalleVel.RabbitsVsMutants
{
    public class Slot : MonoBehaviour
    {
        [SerializeField]
        private Vector3 _position = default;

        public enum Align
        {
            Center,
            Left,
            Right
        }

        [SerializeField]
        private Align _align = default;

        private void Awake()
        {
            float pixelPerUnit = Screen.height / Camera.main.orthographicSize / 2.0f;
            float halfWidth = (Screen.width / pixelPerUnit) / 2.0f;

            switch (_align)
            {
                case Align.Left:
                    // Left: the stored x is the distance in from the left edge.
                    transform.position = new Vector3(-halfWidth + _position.x, _position.y, _position.z);
                    break;
                case Align.Right:
                    // Right: the stored x is the distance in from the right edge.
                    transform.position = new Vector3(halfWidth - _position.x, _position.y, _position.z);
                    break;
                default:
                    transform.position = _position;
                    break;
            }
        }

        [Inspector]
        public void SetPosition()
        {
            // Uses a fixed 1920 px height and 1080 px width instead of the current screen, so
            // stored offsets match that reference layout.
            float pixelPerUnit = 1920.0f / Camera.main.orthographicSize / 2.0f;
            float halfWidth = (1080.0f / pixelPerUnit) / 2.0f;

            switch (_align)
            {
                case Align.Left:
                    // The inverse of Awake's Left case; only x is captured, while y and z keep
                    // their stored values.
                    _position = new Vector3(halfWidth + transform.position.x, _position.y, _position.z);
                    break;
                case Align.Right:
                    // The inverse of Awake's Right case; y and z keep their stored values.
                    _position = new Vector3(halfWidth - transform.position.x, _position.y, _position.z);
                    break;
                default:
                    _position = transform.position;
                    break;
            }
        }
    }
}
