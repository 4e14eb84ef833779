/*
 * Cursor follower for the currently picked race. Each LateUpdate reads the shared PickedRace from
 * the blackboard. When it is null, the content is hidden. Otherwise, the icon and the race's
 * default-profession count are refreshed, the content is moved to the mouse position converted
 * into HUD canvas space through the overlay camera, and the content is shown. Running in
 * LateUpdate means a pick changed during this frame's Update is already shown.
 */
using Rendania.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Rendania.View.HUD
{
    public class RacesPointer : GameMB
    {
        [SerializeField] private RectTransform rect;
        [SerializeField] private RectTransform content;
        [SerializeField] private Image icon;
        [SerializeField] private TMP_Text counter;

        /// <summary>
        /// Exposes the blackboard property itself, so setting its Value anywhere drives this
        /// pointer.
        /// </summary>
        public ReactiveProperty<RaceModel> PickedRace => GameBlackboardService.PickedRace;

        private void LateUpdate()
        {
            if (PickedRace.Value == null)
            {
                Hide();
                return;
            }

            UpdateRaceData();
            UpdatePosition();
            Show();
        }

        private void UpdateRaceData()
        {
            icon.sprite = PickedRace.Value.icon;
            counter.text = VillagersService.GetDefaultProfessionAmount(PickedRace.Value.Name).ToString();
        }

        private void UpdatePosition()
        {
            // Converts the screen-space mouse position into the HUD canvas's space, so the content
            // tracks the cursor on the overlay.
            content.position = GameController.OverlayCamera.ScreenToCanvasPos(GameController.HUD, InputService.MousePosition);
        }

        private void Show()
        {
            content.SetActive(true);
        }

        private void Hide()
        {
            content.SetActive(false);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(ref rect);
            this.EnsureComponent(ref content, "Content");
            this.EnsureComponent(ref icon, "Content/Icon");
            this.EnsureComponent(ref counter, "Content/Icon/Counter");
            // The content starts inactive until a race is picked.
            Hide();
        }
    }
}
