/*
 * An effect slot that also writes the effect's display name into its own text. The other SetUp
 * overloads call this override, so the name is set through them as well.
 */
using Rendania.Model;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD {
    public class NamedRewardSlot : EffectSlot {

        [SerializeField] TMP_Text nameText;


        public override void SetUp(EffectModel model) {
            base.SetUp(model);
            SetUpName(model.DisplayName);
        }

        void SetUpName(string name) {
            nameText.text = name;
        }

        protected override void EditorSetUp() {
            base.EditorSetUp();
            this.EnsureComponent(nameText, out nameText, "Name");
        }
    }
}
