// Stand-in for the engine's UI controls (UnityEngine.UI): Selectable, Button, Toggle, ToggleGroup,
// Slider (a press along it sets its value), Scrollbar, ScrollRect, and the legacy InputField and
// Dropdown. They keep their state and raise their events as the engine does; a host or a test drives
// them through the pointer handlers (e.g. Button.OnPointerClick, or ExecuteEvents) or by setting
// their values.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [System.Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color disabledColor;
    }

    /// <summary>Base of the controls: interactable state, selection and the next selectable below.</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler,
        IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint }

        private static readonly List<Selectable> s_Selectables = new List<Selectable>();

        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;
        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private ColorBlock m_Colors = new ColorBlock { normalColor = Color.white, disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) };

        /// <summary>
        /// This setter only stores the flag; Unity's also clears the event system's selection when
        /// a selected control stops being interactable.
        /// </summary>
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
        public Transition transition { get => m_Transition; set => m_Transition = value; }
        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Selectables.Add(this);
        }

        protected override void OnDisable()
        {
            s_Selectables.Remove(this);
            base.OnDisable();
        }

        /// <summary>Interactable when it and every CanvasGroup above it (up to one ignoring its parents) allow it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.interactable) return false;
                    if (group.ignoreParentGroups) break;
                }
            }
            return true;
        }

        public virtual void Select()
        {
            var system = EventSystem.current;
            if (system == null || system.alreadySelecting) return;
            system.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// The interactable selectable below this one that lies most squarely under it, and nearest:
        /// the one with the highest (offset downwards) / (distance squared).
        /// </summary>
        public Selectable FindSelectableOnDown()
        {
            // No navigation mode is read, and distances run between pivot positions; Unity returns
            // the explicit neighbour in Explicit mode, null when vertical navigation is off, and
            // otherwise measures from this rect's edge to the others' rect centres.
            Vector3 from = transform.position;
            Selectable best = null;
            float bestScore = 0f;
            foreach (var other in s_Selectables)
            {
                if (other == this || !other.IsInteractable())
                    continue;
                Vector3 offset = other.transform.position - from;
                float along = -offset.y;
                if (along <= 0f) continue;
                float score = along / offset.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = other;
                }
            }
            return best;
        }

        /// <summary>A left press selects the control.</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        /// <summary>
        /// These handlers do nothing here, so no colour tint is ever applied; in Unity, entering,
        /// leaving, pressing and selecting change the control's colour state.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    /// <summary>
    /// Unity's Button also handles submit (ISubmitHandler), so the submit key clicks it there; this
    /// one answers only the pointer click.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>A left click on an active, interactable button invokes onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null)
            {
                m_Group.RegisterToggle(this);
                if (m_IsOn) m_Group.NotifyToggleOn(this, false);
            }
        }

        protected override void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            base.OnDisable();
        }

        /// <summary>Sets the state; a toggle of a group that must keep one on cannot be switched off.</summary>
        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            // Unity refuses to switch off only when no other toggle of the group is on; here any
            // switch-off is refused while allowSwitchOff is false, so NotifyToggleOn lifts that
            // flag while it clears the others.
            if (!value && m_Group != null && m_Group.isActiveAndEnabled && !m_Group.allowSwitchOff && IsActive())
                return;
            m_IsOn = value;
            if (m_IsOn && m_Group != null && IsActive())
                m_Group.NotifyToggleOn(this, sendCallback);
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        /// <summary>A left click on an active, interactable toggle flips it.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    /// <summary>Keeps at most one of its toggles on.</summary>
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);

        /// <summary>Switches the group's other toggles off.</summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            bool allow = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            // Unity's version first throws an ArgumentException for a toggle that is not in the
            // group; this one clears the others regardless.
            foreach (var other in m_Toggles.ToArray())
            {
                if (other == toggle) continue;
                if (sendCallback) other.isOn = false;
                else other.SetIsOnWithoutNotify(false);
            }
            m_AllowSwitchOff = allow;
        }
    }

    public class Slider : Selectable
    {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }

        public virtual float value
        {
            get => m_Value;
            set => Set(value);
        }

        /// <summary>Clamps the value into the range; listeners hear of a change only.</summary>
        protected virtual void Set(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_Value == v) return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }

        /// <summary>
        /// A left press puts the value where the pointer presses along the slider, left to right: its own rect stands
        /// for the track, and the screen is the canvas's space (an overlay canvas).
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable() || eventData.button != PointerEventData.InputButton.Left) return;
            base.OnPointerDown(eventData);
            // Unity's slider also follows drags and honours its direction; here only the press
            // sets the value. Example: a track 200 wide whose rect starts at x -100, pressed at
            // local x 50, gives 150 / 200, so the value lands 75 percent of the way from minValue
            // to maxValue.
            var track = (RectTransform)transform;
            if (track.rect.width <= 0) return;
            var local = (Vector2)track.InverseTransformPoint(eventData.position) - track.rect.position;
            value = Mathf.Lerp(m_MinValue, m_MaxValue, local.x / track.rect.width);
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        [System.Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_Value;
        [SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public Direction direction { get => m_Direction; set => m_Direction = value; }
        public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public float value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp01(input);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
    }

    /// <summary>
    /// A scroll view: keeps its normalised position; the vertical scrollbar follows it, and
    /// onValueChanged tells of each change.
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        [System.Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private Scrollbar m_VerticalScrollbar;
        /// <summary>
        /// This ScrollRect handles no scroll or drag events, so scrollSensitivity is only kept;
        /// Unity's takes the scroll wheel and drags.
        /// </summary>
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 m_NormalizedPosition;

        public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public Scrollbar verticalScrollbar
        {
            get => m_VerticalScrollbar;
            set { m_VerticalScrollbar = value; if (value != null) value.SetValueWithoutNotify(m_NormalizedPosition.y); }
        }

        public Vector2 normalizedPosition
        {
            get => m_NormalizedPosition;
            set => SetNormalizedPosition(value);
        }

        public float verticalNormalizedPosition
        {
            get => m_NormalizedPosition.y;
            set => SetNormalizedPosition(new Vector2(m_NormalizedPosition.x, value));
        }

        private void SetNormalizedPosition(Vector2 pos)
        {
            pos = new Vector2(Mathf.Clamp01(pos.x), Mathf.Clamp01(pos.y));
            if (pos == m_NormalizedPosition) return;
            m_NormalizedPosition = pos;
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.SetValueWithoutNotify(pos.y);
            // This is raised at once here; Unity raises onValueChanged from LateUpdate, after the
            // content has moved.
            m_OnValueChanged.Invoke(pos);
        }
    }

    /// <summary>The legacy text field: keeps its text and raises its change event.</summary>
    public class InputField : Selectable
    {
        [System.Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [System.Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>Leaving the field ends the edit.</summary>
        public override void OnDeselect(BaseEventData eventData)
        {
            // This is raised on every deselect here; Unity raises onEndEdit only when the field
            // was being edited.
            m_OnEndEdit.Invoke(m_Text);
            base.OnDeselect(eventData);
        }
    }

    /// <summary>The legacy dropdown: the chosen index.</summary>
    public class Dropdown : Selectable
    {
        [System.Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public int value
        {
            get => m_Value;
            set
            {
                // No options are kept, so any int is stored; Unity's dropdown clamps the value to
                // its option count.
                if (m_Value == value) return;
                m_Value = value;
                m_OnValueChanged.Invoke(m_Value);
            }
        }
    }
}
