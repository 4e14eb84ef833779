/*
 * Tooltip for a capital structure. Show records the structure, fills its icon, name, current level
 * and description, then starts the base tooltip's show animation. Hide compares against the
 * recorded structure so only the tooltip for that structure closes.
 */
using Rendania.Model;
using Rendania.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class CapitalStructureTooltip : WorldTooltip, IWorldObject
    {
        [SerializeField] Image icon;
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text levelText;
        [SerializeField] TMP_Text descText;

        CapitalStructureModel model;

        public void Show(CapitalStructureModel model, Transform target, TooltipSettings settings)
        {
            this.model = model;
            SetUpIcon();
            SetUpTexts();
            AnimateShow(target, settings);
        }

        void SetUpIcon()
        {
            icon.sprite = model.icon;
        }

        void SetUpTexts()
        {
            nameText.text = model.displayName.Text;
            levelText.text = GetText("WorldUI_CapitalStructure_Level", GetBuildingLevel());
            descText.text = model.GetDesc();
        }

        int GetBuildingLevel()
        {
            // Reads the live level from the capital service at show time.
            return this.GetCapitalService().GetStructureLevel(model);
        }

        protected override float GetShowDelay()
        {
            return MB.Settings.tooltipsConfig.capitalStructureDelay;
        }

        public void Hide(CapitalStructureModel model)
        {
            // Ignores hide requests for a structure other than the one currently shown, so a stale
            // hide can't close a newer tooltip.
            if (this.model != model) return;
            ForceHide();
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(icon, out icon, "IconParent/Mask/Icon");
            this.EnsureComponent(nameText, out nameText, "Name");
            this.EnsureComponent(levelText, out levelText, "Label");
            this.EnsureComponent(descText, out descText, "Desc");
        }
    }
}
