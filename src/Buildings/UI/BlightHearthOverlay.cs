/*
 * Shows a floating panel over the main hearth with the global blight picture: the count of active
 * cysts on the map, the predicted corruption as a percentage, and an alert icon when corruption is
 * predicted. SetUp stores the hearth and then refreshes the name, text, screen position and alert
 * in one pass, so calling it again keeps the panel current.
 */
using Rendania.Model;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.Buildings.UI {
    public class BlightHearthOverlay : GameMB, IPointerEnterHandler {
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text text;
        [SerializeField] GameObject alertIcon;

        Hearth hearth;

        public void SetUp(Hearth hearth) {
            this.hearth = hearth;
            SetUpName();
            UpdateCorruption();
            UpdatePosition();
            UpdateAlert();
            SetActive(true);
        }

        void SetUpName() {
            nameText.text = hearth.DisplayName;
        }

        void UpdateCorruption() {
            text.text = GetText(
                "GameUI_BlightOverlay_Hearth",
                GameMB.BlightService.GetGlobalActiveCysts(),
                MB.TextsService.GetPercentage(GameMB.BlightService.GetPredictedPercentageCorruption().RoundToPerc())
            );
        }

        void UpdatePosition() {
            // Projects the hearth's world centre through the overlay camera onto the HUD canvas,
            // so the panel follows the hearth only as often as SetUp runs.
            transform.position = RectUtils.WorldToCanvasPos(GameMB.GameController.OverlayCamera, GameMB.GameController.HUD, hearth.Center);
        }

        void UpdateAlert() {
            alertIcon.SetActive(GameMB.BlightService.IsCorruptionPredicted());
        }

        public void Hide() {
            SetActive(false);
        }

        public void OnPointerEnter(PointerEventData eventData) {
            transform.SetAsLastSibling();
        }

        protected virtual void EditorSetUp() {
            this.EnsureComponent(ref nameText, "Header");
            this.EnsureComponent(ref text, "CorruptionPanel/Text");
            this.EnsureComponent(ref alertIcon, "Alert");
        }
    }
}
