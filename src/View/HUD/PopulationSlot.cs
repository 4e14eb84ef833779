/*
 * Shows the current villager count against a given amount as rich range text and activates the
 * slot; Hide deactivates it.
 */
using GameMB = Rendania.GameMB;
using TMPro;

namespace Rendania.View.HUD {
    public class PopulationSlot : GameMB {
        [UnityEngine.SerializeField] TMP_Text counterText;

        public void SetUp(int amount) {
            counterText.text = MB.RichTextService.GetRichRangeText(VillagersService.VillagerCount, amount);
            SetActive(true);
        }

        public void Hide() {
            SetActive(false);
        }

        void EditorSetUp() {
            this.EnsureComponent(counterText, out counterText, "Counter");
        }
    }
}
