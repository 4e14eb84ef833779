/*
 * Button that also acts as a toggle: each interactable click flips a serialized on/off state,
 * shows or hides a checkmark object to match, and raises OnValueChanged with the new value.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.UI
{
    public class RendaniaToggle : Button
    {
        [SerializeField] private GameObject checkmark;
        [SerializeField] private bool isOn;

        public event Action<bool> OnValueChanged;

        protected override void Start()
        {
            base.Start();

            // Syncs the checkmark with the inspector's initial isOn, since the event is not raised
            // for it.
            RefreshCheckMark();
        }

        private void RefreshCheckMark()
        {
            if (checkmark != null)
                checkmark.SetActive(isOn);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);

            // Runs after the base click so the click is still processed, but a non-interactable
            // toggle keeps its state and fires no event.
            if (!interactable)
                return;

            isOn = !isOn;

            RefreshCheckMark();

            OnValueChanged?.Invoke(isOn);
        }
    }
}
