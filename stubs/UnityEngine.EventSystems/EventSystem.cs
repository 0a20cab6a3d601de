// Stand-in for Unity's uGUI event system (UnityEngine.EventSystems): no raycasters, so raycasts hit nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _systems = new List<EventSystem>();

        /// <summary>The first enabled event system, as in Unity.</summary>
        public static EventSystem current => _systems.Count > 0 ? _systems[0] : null;

        protected virtual void OnEnable()
        {
            _systems.Add(this);
        }

        protected virtual void OnDisable()
        {
            _systems.Remove(this);
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
    }
}
