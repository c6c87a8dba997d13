// Stands in for Unity's event system (UnityEngine.EventSystems): selection, pointer events and their handlers.
using System;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored here, unlike Unity's BaseEventData, which keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public GameObject pointerEnter;
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData eventData);

        // Every enabled handler of the object gets the event; a failing one is logged.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            bool any = false;
            foreach (var h in target.GetComponents<T>())
                if (h is Behaviour b && b.isActiveAndEnabled)
                {
                    any = true;
                    try { functor(h, eventData); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            return any;
        }

        // The first object up the parent chain that handles the event gets it.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Here the last EventSystem to wake becomes current; in Unity, current is the first
        /// enabled one.
        /// </summary>
        void Awake() => current = this;

        public void SetSelectedGameObject(GameObject selected)
        {
            var old = currentSelectedGameObject;
            if (selected == old) return;
            var e = new BaseEventData(this);
            currentSelectedGameObject = selected;
            if (old != null) ExecuteEvents.Execute<IDeselectHandler>(old, e, (h, d) => h.OnDeselect(d));
            if (selected != null) ExecuteEvents.Execute<ISelectHandler>(selected, e, (h, d) => h.OnSelect(d));
        }
    }
}
