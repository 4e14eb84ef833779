/*
 * Swaps an Image's sprite and material together to show a default, hover, pressed or
 * non-interactable look for a ButtonAdv. Pointer handlers pick the look for each pointer event,
 * while Update polls the button's CanInteract each frame and, only when it differs from the cached
 * flag, switches to the default or non-interactable pair. While non-interactable, every pointer
 * handler returns early, so hover and press cannot overwrite the disabled look.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.UI
{
    public class ButtonAdvMaterial : MB, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private Image image;
        [SerializeField] private ButtonAdv button;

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
        /// Cached copy of the button's CanInteract; starts true, so a button that begins
        /// non-interactable gets its disabled look on the first Update.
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

            // Acting only on a change keeps the per-frame poll from resetting a hover or pressed
            // look back to default.
            if (button.CanInteract == interactable)
                return;

            SetInteractable(button.CanInteract);
        }

        private void SetInteractable(bool interactable)
        {
            this.interactable = interactable;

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
            // Drops any hover or pressed look when the object is disabled; the null event is never
            // read, and when non-interactable the call does nothing, so the disabled look stays.
            OnPointerUp(null);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(image, out image);
            this.EnsureComponent(button, out button);

            // Fallback takes the image of a plain Button on the same object when no Image was
            // found.
            if (image == null)
                image = GetComponent<Button>()?.image;
        }

        private void Reset() => EditorSetUp();
    }
}
