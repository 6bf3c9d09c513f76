// Stand-in for Unity's UnityEngine.EventSystems (not the engine): EventSystem.current, PointerEventData, RaycastResult; nothing is ever hit (there is no pointer).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public abstract partial class BaseRaycaster : UIBehaviour { }

    public partial class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        /// <summary>The last enabled EventSystem.</summary>
        public static EventSystem current
        {
            // Unity returns the first enabled EventSystem, and its current can be set; this stub
            // returns the most recently enabled one.
            get { s_Systems.RemoveAll(e => !e); return s_Systems.Count > 0 ? s_Systems[s_Systems.Count - 1] : null; }
        }
        public GameObject currentSelectedGameObject { get; private set; }
        void OnEnable() => s_Systems.Add(this);
        void OnDisable() => s_Systems.Remove(this);
        /// <summary>No pointer here: nothing is hit.</summary>
        public void RaycastAll(PointerEventData eventDataCurrentPosition, List<RaycastResult> raycastResults) => raycastResults.Clear();
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
        /// <summary>
        /// Unity also sends deselect and select events here; this stub only stores the object.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }

    public partial class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public GameObject selectedObject { get; set; }
        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public partial class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public int pointerId { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerEnter { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public partial struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public float distance;
        public int index;
        public int sortingOrder;
        public Vector2 screenPosition;
        public bool isValid => gameObject != null;
    }
}
