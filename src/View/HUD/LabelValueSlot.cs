/*
 * Fills a label and value text pair and activates the slot. The editor set-up finds the two texts
 * under children named Label and Value.
 */
using Rendania.Tools;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD {
    public class LabelValueSlot : MB {

        [SerializeField] TMP_Text label;
        [SerializeField] TMP_Text value;
        public void SetUp(string label, string value) {
            this.label.text = label;
            this.value.text = value;
            Activate();
        }

        void EditorSetUp() {
            this.EnsureComponent(label, out label, "Label");
            this.EnsureComponent(value, out value, "Value");
        }
    }
}
