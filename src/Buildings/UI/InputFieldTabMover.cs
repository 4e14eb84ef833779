/*
 * Moves keyboard focus between input fields with the Tab key, following the UI's downward
 * navigation. With nothing selected, Tab selects the first field marked with a tab handle among
 * the children. When navigation has no next element it wraps to that first field; the next element
 * is both clicked into and made the selected object.
 */
namespace Rendania.Buildings.UI
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.InputSystem;
    using UnityEngine.UI;

    public class InputFieldTabMover : GameMB
    {
        private EventSystem system;

        void Start()
        {
            // The event system is cached once, so Tab handling relies on EventSystem.current at
            // Start.
            system = EventSystem.current;
        }


        public void Update()
        {
            if (InputService.GetKeyDown(Key.Tab))
                MoveDown();
        }

        private void MoveDown()
        {
            if (system.currentSelectedGameObject == null)
            {
                var first = GetFirst();
                first?.Select();
                return;
            }

            Selectable next =
                system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();
            // Past the last field navigation returns null, so focus wraps to the first handled
            // field.
            if (next == null) next = GetFirst();

            if (next != null)
            {
                // A simulated pointer click opens the field for typing; if the next selectable has
                // no tab handle, the first field is clicked instead while selection still moves to
                // next.
                TMP_InputField inputfield = next.GetComponent<InputFieldTabHandle>()?.inputField;
                if (inputfield == null) inputfield = GetFirst();
                if (inputfield != null) inputfield.OnPointerClick(new PointerEventData(system));

                //Gives the next one the current selected tag
                system.SetSelectedGameObject(next.gameObject, new BaseEventData(system));
            }
            else
            {
                Debug.Log("[NAV] next nagivation element not found");
            }
        }

        private TMP_InputField GetFirst()
        {
            return GetComponentInChildren<InputFieldTabHandle>()?.inputField;
        }
    }
}
