/*
 * Keeps a HUD marker over a world target, clamps it inside the parent rectangle less margins, and
 * shows an arrow pointing toward the target when clamping moved it. Either SetTarget overload must
 * be called first, because it also caches the parent used for clamping.
 */
using UnityEngine;

namespace Rendania.View.UI
{
    public class WorldIndicator : GameMB
    {
        [SerializeField] private RectTransform rect;
        [SerializeField] private Transform arrow;

        [Header("Settings")]
        [SerializeField] private Rect screenOffset;

        private Vector3 target;
        private RectTransform parent;

        /// <summary>
        /// Runs after Update so the marker follows the camera's position for this frame.
        /// </summary>
        private void LateUpdate()
        {
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            transform.position = GameController.OverlayCamera.WorldToCanvasPos(GameController.HUD, ClampTargetPosition());

            // A point behind the camera projects to the wrong side, so its position is mirrored
            // about the parent's center by negating it while anchored at the middle.
            if (IsTargetBehind())
            {
                rect.SetAnchor(AnchorPresets.MiddleCenter);
                rect.anchoredPosition *= -1;
                rect.SetAnchor(AnchorPresets.BottomLeft);
            }

            var desiredPosition = rect.anchoredPosition;
            // Parent 1920 wide with x margins 50 and 50 gives a range of 50 to 1870; a marker at
            // 2000 is pulled to 1870 and the arrow appears.
            rect.anchoredPosition = ClampAnchoredPosition();

            UpdateArrow(desiredPosition);
        }

        private void UpdateArrow(Vector2 desiredPosition)
        {
            // Arrow appears only when the clamp actually moved the marker; it turns from the
            // clamped position toward the desired one.
            arrow.SetActive(Vector3.Distance(desiredPosition, rect.anchoredPosition) > 0.0f);
            if (arrow.gameObject.activeSelf)
                arrow.LookAt2D(rect.anchoredPosition, desiredPosition, 90);
        }


        private Vector2 ClampAnchoredPosition()
        {
            return new Vector2(
                Mathf.Clamp(rect.anchoredPosition.x, screenOffset.x, parent.sizeDelta.x - screenOffset.width),
                Mathf.Clamp(rect.anchoredPosition.y, screenOffset.y, parent.sizeDelta.y - screenOffset.height));
        }

        private Vector3 ClampTargetPosition()
        {
            return target;
        }

        private bool IsTargetBehind()
        {
            var cam = GameController.OverlayCamera;
            // Dot product of 0 or less means the target is 90 degrees or more from the view
            // direction, including a target at the camera position.
            return Vector3.Dot(cam.transform.forward, (target - cam.transform.position).normalized) <= 0;
        }

        public void SetTarget(Vector2Int field)
        {
            target = field.ToWorldCenter();
            parent = transform.parent as RectTransform;
        }

        public void SetTarget(Vector3 target)
        {
            this.target = target;
            parent = transform.parent as RectTransform;
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(rect, out rect);
            this.EnsureComponent(arrow, out arrow, "ArrowContainer");
        }
    }
}
