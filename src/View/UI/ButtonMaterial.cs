/*
 * Swaps an Image's sprite and material together to show a default, hover, pressed or
 * non-interactable look for a Unity Button. Pointer handlers choose the look per event, and Update
 * polls button.interactable every frame, calling SetInteractable only when it differs from the
 * cached flag. While non-interactable, all pointer handlers return early, keeping the disabled
 * look in place.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.UI
{
    public class ButtonMaterial : MB, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private Image image;
        [SerializeField] private Button button;

        [Header("Manual Refs")]
        [SerializeField] private Sprite defaultSprite;
        [SerializeField] private Sprite clickedSprite;
        [SerializeField] private Sprite mouseOverSprite;
        [SerializeField] private Sprite nonInteractableSprite;

        [SerializeField] private Material defaultMaterial;
        [SerializeField] private Material clickedMaterial;
        [SerializeField] private Material mouseOverMaterial;
        [SerializeField] private Material nonInteractableMaterial;

        /// <summary>
        /// Last interactable state applied to the image; true at start, so a button that starts
        /// disabled is switched on the first Update.
        /// </summary>
        private bool interactable = true;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!interactable)
                return;

            image.sprite = mouseOverSprite;
            image.material = mouseOverMaterial;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!interactable)
                return;

            image.sprite = defaultSprite;
            image.material = defaultMaterial;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!interactable)
                return;

            image.sprite = clickedSprite;
            image.material = clickedMaterial;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!interactable)
                return;

            image.sprite = defaultSprite;
            image.material = defaultMaterial;
        }

        private void Update()
        {
            if (button == null)
                return;

            // Comparing with the cached flag means the image is only reset on a real change, not
            // every frame over a hovered or pressed look.
            if (button.interactable == interactable)
                return;

            SetInteractable(button.interactable);
        }

        private void SetInteractable(bool interactable)
        {
            this.interactable = interactable;

            // Leaving the disabled state always returns to the default pair, even if the pointer
            // is still over the button.
            if (interactable)
            {
                image.sprite = defaultSprite;
                image.material = defaultMaterial;
            }
            else
            {
                image.sprite = nonInteractableSprite;
                image.material = nonInteractableMaterial;
            }
        }

        private void OnDisable()
        {
            // Clears hover or pressed visuals on disable; eventData is never used, so null is
            // accepted, and nothing changes while non-interactable.
            OnPointerUp(null);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(image, out image);
            this.EnsureComponent(button, out button);

            if (image == null)
                image = GetComponent<Button>()?.image;
        }

        private void Reset() => EditorSetUp();
    }
}
