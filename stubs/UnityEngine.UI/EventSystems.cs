// Stand-in for the engine's UI event system (UnityEngine.EventSystems): the handler interfaces,
// the event data, UIBehaviour, EventSystem (current, the selected object, which it updates each
// frame and submits on Enter, the hovered object, the UI under the pointer), RaycastResult,
// Physics2DRaycaster and ExecuteEvents, through which a host or a test sends pointer and selection
// events to objects.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used => m_Used;
        public virtual void Use() => m_Used = true;
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        public GameObject selectedObject => m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null;
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button { get; set; }
        /// <summary>The pointer's screen position.</summary>
        public Vector2 position { get; set; }
    }

    /// <summary>Base of the UI components; a MonoBehaviour whose life-cycle methods are overridable.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    /// <summary>
    /// Keeps the selected object and the object under the pointer. The latest enabled one is
    /// <see cref="current"/>.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;
        internal GameObject pointerOver;

        public static EventSystem current => systems.Count > 0 ? systems[systems.Count - 1] : null;

        public bool alreadySelecting => m_SelectionGuard;
        public GameObject currentSelectedGameObject => m_CurrentSelected;

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Remove(this);
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        /// <summary>
        /// Each frame, as the input module does: the selected object gets its update, and the keyboard's Enter, pressed
        /// this frame, submits it.
        /// </summary>
        protected virtual void Update()
        {
            if (m_CurrentSelected == null || !m_CurrentSelected.activeInHierarchy) return;
            ExecuteEvents.Execute(m_CurrentSelected, new BaseEventData(this), ExecuteEvents.updateSelectedHandler);
            if (Keyboard.current[Key.Enter].wasPressedThisFrame)
                ExecuteEvents.Execute(m_CurrentSelected, new BaseEventData(this), ExecuteEvents.submitHandler);
        }

        /// <summary>Deselects the old object and selects the new one, sending them their events.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard || selected == m_CurrentSelected)
                return;
            m_SelectionGuard = true;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            m_SelectionGuard = false;
        }

        /// <summary>
        /// True while the pointer is over an active UI object: one that the pointer events entered, or a shown
        /// raycast-target graphic that a canvas's enabled GraphicRaycaster finds under it. Nothing is laid out, so only a
        /// graphic stretched over the whole of its canvas (a popup's backdrop) is known to lie under the pointer.
        /// </summary>
        public bool IsPointerOverGameObject() => pointerOver != null && pointerOver.activeInHierarchy || Graphic.s_Enabled.Any(Covers);

        /// <summary>The UI graphics under the pointer, as IsPointerOverGameObject finds them.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var graphic in Graphic.s_Enabled)
                if (Covers(graphic)) raycastResults.Add(new RaycastResult { gameObject = graphic.gameObject });
        }

        static bool Covers(Graphic graphic)
        {
            var t = graphic.transform;
            for (; t != null && t.GetComponent<Canvas>() == null; t = t.parent)
                if (!(t is RectTransform r) || r.anchorMin != Vector2.zero || r.anchorMax != Vector2.one || r.offsetMin != Vector2.zero || r.offsetMax != Vector2.zero)
                    return false;
            var raycaster = t?.GetComponent<GraphicRaycaster>();
            return raycaster != null && raycaster.isActiveAndEnabled && t.GetComponent<Canvas>().isActiveAndEnabled && graphic.raycastTarget && graphic.isActiveAndEnabled;
        }
    }

    /// <summary>An object that a raycast found under the pointer.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    /// <summary>Finds the 2D colliders under the pointer for the event system; no physics runs here, so it is only switched on and off.</summary>
    public class Physics2DRaycaster : UIBehaviour { }

    /// <summary>Sends an event to the handlers of a GameObject, as the engine's input module does.</summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
        public static EventFunction<IUpdateSelectedHandler> updateSelectedHandler { get; } = (h, d) => h.OnUpdateSelected(d);
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit((PointerEventData)d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);

        /// <summary>
        /// Calls the functor on every enabled component of the target that handles T; false if none does. A handler's
        /// exception is logged and the next handler still runs, as in the engine.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null)
                return false;
            TrackPointer(target, typeof(T));
            bool handled = false;
            foreach (var component in target.GetComponents<Component>())
            {
                if (!(component is T handler))
                    continue;
                if (component is Behaviour behaviour && !behaviour.isActiveAndEnabled)
                    continue;
                try { functor(handler, eventData); }
                catch (System.Exception e) { Debug.LogException(e); }
                handled = true;
            }
            return handled;
        }

        private static void TrackPointer(GameObject target, System.Type handler)
        {
            var system = EventSystem.current;
            if (system == null)
                return;
            if (handler == typeof(IPointerEnterHandler))
                system.pointerOver = target;
            else if (handler == typeof(IPointerExitHandler) && system.pointerOver == target)
                system.pointerOver = null;
        }
    }
}
