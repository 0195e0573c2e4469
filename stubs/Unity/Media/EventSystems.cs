// Stand-in for Unity's UnityEngine.EventSystems: the event system, pointer data and handler interfaces; nothing is rendered, so UI raycasts hit nothing.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        internal override void OnAttached()
        {
            base.OnAttached();
            if (!(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
        }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        public bool used { get; private set; }

        public GameObject selectedObject
        {
            get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
            set
            {
                if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value);
            }
        }

        public void Use() => used = true;

        public void Reset() => used = false;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public int index;
        public int depth;
        public Vector3 worldPosition;
        public Vector2 screenPosition;

        public bool isValid => gameObject != null;

        public void Clear() => this = default(RaycastResult);
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public bool eligibleForClick { get; set; }
    }

    public static class ExecuteEvents
    {
        // The object itself or the nearest parent with a component that handles T.
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                // Disabled components count here too; Unity skips behaviours that are not active
                // and enabled.
                if (t.gameObject.GetComponents<T>().Length > 0) return t.gameObject;
            }
            return null;
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;
        private GameObject m_Selected;

        public static EventSystem current
        {
            get { return s_Current != null && s_Current.isActiveAndEnabled ? s_Current : (s_Current = FindObjectOfType<EventSystem>()); }
            set { s_Current = value; }
        }

        public GameObject currentSelectedGameObject => m_Selected;

        /// <summary>
        /// Only stores the object; Unity also sends deselect and select events to the old and new
        /// selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => m_Selected = selected;

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) => m_Selected = selected;

        /// <summary>
        /// Always false here; Unity reports whether the pointer is over a UI object.
        /// </summary>
        public bool IsPointerOverGameObject() => false;

        public bool IsPointerOverGameObject(int pointerId) => false;

        /// <summary>
        /// Results stay in the order the raycasters are found, unsorted; Unity sorts them by
        /// raycaster priority, depth and distance.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (BaseRaycaster r in FindObjectsOfType<BaseRaycaster>())
            {
                if (r.isActiveAndEnabled) r.Raycast(eventData, raycastResults);
            }
        }
    }
}
