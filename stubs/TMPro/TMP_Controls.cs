// Stand-in for TextMesh Pro's controls and assets (TMPro): TMP_InputField (its text, typed from the
// keyboard while it is focused, and its edit events), TMP_Dropdown (options, value, events; a click
// opens its option list, a toggle an item) and the font and sprite assets, kept as plain holders.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Asset : ScriptableObject { }

    public class TMP_FontAsset : TMP_Asset
    {
        public List<TMP_FontAsset> fallbackFontAssetTable = new List<TMP_FontAsset>();
    }

    public class TMP_SpriteAsset : TMP_Asset { }

    /// <summary>
    /// A text field: keeps its text, shows it in its text component and raises its edit events. Focused (selected), it
    /// takes the keyboard's typed characters and Backspace; focusing selects the whole text, which the first key replaces.
    /// </summary>
    public class TMP_InputField : Selectable, IPointerClickHandler, ISubmitHandler, IUpdateSelectedHandler
    {
        [System.Serializable] public class SubmitEvent : UnityEvent<string> { }
        [System.Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [System.Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] protected TMP_Text m_TextComponent;

        public SubmitEvent onEndEdit = new SubmitEvent();
        public SubmitEvent onSubmit = new SubmitEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        public SelectionEvent onDeselect = new SelectionEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        private bool m_AllSelected;

        public TMP_Text textComponent { get => m_TextComponent; set { m_TextComponent = value; Show(); } }
        public bool isFocused { get; private set; }

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        private void SetText(string value, bool sendCallback)
        {
            value = value ?? string.Empty;
            if (m_Text == value) return;
            m_Text = value;
            Show();
            if (sendCallback) onValueChanged.Invoke(m_Text);
        }

        private void Show()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Show();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        /// <summary>Enters edit mode: the field takes the keyboard, its whole text selected.</summary>
        public void ActivateInputField()
        {
            if (isFocused) return;
            isFocused = true;
            m_AllSelected = true;
            Keyboard.current.onTextInput += Type;
        }

        /// <summary>Leaves edit mode; onEndEdit tells of the text it ends with.</summary>
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!isFocused) return;
            isFocused = false;
            Keyboard.current.onTextInput -= Type;
            onEndEdit.Invoke(m_Text);
        }

        // a typed character replaces the selection or goes after the text; control characters type nothing
        private void Type(char character)
        {
            if (char.IsControl(character)) return;
            text = (m_AllSelected ? "" : m_Text) + character;
            m_AllSelected = false;
        }

        /// <summary>Backspace, pressed this frame, takes away the selection or the last character.</summary>
        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
            if (!isFocused || !Keyboard.current[Key.Backspace].wasPressedThisFrame) return;
            text = m_AllSelected || m_Text.Length == 0 ? "" : m_Text.Substring(0, m_Text.Length - 1);
            m_AllSelected = false;
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            onSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            onDeselect.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                ActivateInputField();
        }

        /// <summary>Enter while editing: the text is submitted and editing ends.</summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable() || !isFocused) return;
            onSubmit.Invoke(m_Text);
            DeactivateInputField();
        }
    }

    /// <summary>A dropdown: a list of options and the chosen index.</summary>
    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData(string text) { m_Text = text; }

            public string text { get => m_Text; set => m_Text = value; }
        }

        [System.Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private int m_Value;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        [SerializeField] private TMP_Text m_CaptionText;

        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        /// <summary>Writes the chosen option's text to the caption, where there is one.</summary>
        public void RefreshShownValue()
        {
            if (m_CaptionText != null && m_Options.Count > 0) m_CaptionText.text = m_Options[m_Value].text;
        }

        /// <summary>Clamps the index to the options; listeners hear of a change only.</summary>
        private void Set(int input, bool sendCallback)
        {
            if (m_Options.Count > 0) input = Mathf.Clamp(input, 0, m_Options.Count - 1);
            if (m_Value == input) return;
            m_Value = input;
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        /// <summary>Opens its option list: a "Dropdown List" child with a toggle "Item i: text" for each option;
        /// picking one sets the value and closes the list.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable() || transform.Find("Dropdown List") != null) return;
            var list = new GameObject("Dropdown List", typeof(RectTransform));
            list.transform.SetParent(transform, false);
            for (int i = 0; i < m_Options.Count; i++)
            {
                int index = i;
                var item = new GameObject($"Item {i}: {m_Options[i].text}", typeof(RectTransform));
                item.transform.SetParent(list.transform, false);
                var toggle = item.AddComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == m_Value);
                toggle.onValueChanged.AddListener(_ =>
                {
                    Destroy(list);
                    value = index;
                });
            }
        }
    }
}
