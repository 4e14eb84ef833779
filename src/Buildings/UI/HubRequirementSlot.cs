/*
 * Shows one hub requirement entry: SetUp fills the icon, frame colour and counter text, keeps the
 * name and description for the tooltip, and activates the slot so a reused slot reappears.
 */
using Rendania.Model;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public class HubRequirementSlot : GameMB
    {
        [SerializeField] Image icon;
        [SerializeField] Image frame;
        [SerializeField] TMP_Text counter;

        [SerializeField] SimpleTooltipRemoteTrigger tooltipTrigger;

        string displayName;
        string desc;


        void Start()
        {
            // The tooltip is given getters rather than strings, so it reads whatever the latest
            // SetUp stored at the time it is shown.
            tooltipTrigger.SetUp(GetName, GetDesc);
        }


        public void SetUp(Sprite icon, Color frameColor, string counter, string displayName, string desc)
        {
            this.displayName = displayName;
            this.desc = desc;
            this.icon.sprite = icon;
            this.counter.text = counter;

            SetUpFrame(frameColor);

            SetActive(true);
        }

        private void SetUpFrame(Color frameColor)
        {
            frame.color = frameColor;
        }

        private string GetName()
        {
            return displayName;
        }

        private string GetDesc()
        {
            return desc;
        }
        private void EditorSetUp()
        {
            EnsureComponent(tooltipTrigger, out tooltipTrigger);
            EnsureComponent(icon, out icon, "Icon");
            EnsureComponent(frame, out frame, "Frame");
            EnsureComponent(counter, out counter, "Counter");
        }
    }
}
