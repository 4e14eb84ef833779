/*
 * Shows a floating panel over one blighted building with its owner's name, the building's active
 * cyst count and the corruption it adds per minute. SetUp binds the building and refreshes the
 * text and screen position, so re-running it keeps the values live.
 */
using Rendania.Model;
using MyBox;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.Buildings.UI {
    public class BlightOverlay : GameMB, IPointerEnterHandler {
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text text;

        BuildingBlight building;

        public void SetUp(BuildingBlight building) {
            this.building = building;
            SetUpName();
            UpdateCorruption();
            UpdatePosition();
            SetActive(true);
        }

        void SetUpName() {
            nameText.text = building.Owner.DisplayName;
        }

        void UpdateCorruption() {
            text.text = GetText(
                "GameUI_BlightOverlay_Source",
                building.GetActiveCysts(),
                GetCorruptionPerMin()
            );
        }

        int GetCorruptionPerMin() {
            // The service returns a fractional rate, which is rounded to a whole number for
            // display, e.g. 2.6 shows as 3.
            return GameMB.BlightService.GetCorruptionPerMin(building).RoundToInt();
        }

        void UpdatePosition() {
            transform.position = RectUtils.WorldToCanvasPos(GameMB.GameController.OverlayCamera, GameMB.GameController.HUD, building.Owner.Center);
        }

        public void Hide() {
            SetActive(false);
        }

        public void OnPointerEnter(PointerEventData eventData) {
            transform.SetAsLastSibling();
        }

        protected virtual void EditorSetUp() {
            this.EnsureComponent(ref nameText, "Header");
            this.EnsureComponent(ref text, "CorruptionPanel/Counter");
        }
    }
}
