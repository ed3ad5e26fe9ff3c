// Stand-in for the engine's UI event system: no interface element ever catches a touch here (no renderer; draws nothing).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (ReferenceEquals(current, this))
                current = null;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
    }
}
