/*
 * Fills a tooltip for one capital upgrade with its name, its icon, a label with the upgrade's
 * current level and one row per reward, then animates the tooltip in next to the target. Show
 * stores the model first because every SetUp step reads it.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.Model.Meta;
using Rendania.Services.World;
using Rendania.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class CapitalUpgradeTooltip : Tooltip, IWorldObject
    {
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text labelText;
        [SerializeField] Image icon;
        [SerializeField] SimpleVerticalResizer resizer;
        [SerializeField] List<CapitalUpgradeTooltipSlot> slots;

        CapitalUpgradeModel model;

        public void Show(RectTransform target, CapitalUpgradeModel model)
        {
            this.model = model;

            SetUpTexts();
            SetUpIcon();
            SetUpSlots();
            AnimateShow(target);
        }

        void SetUpTexts()
        {
            nameText.text = model.displayName.Text;
            // The level comes from the capital service; GetLevelText turns zero or less into the
            // not-available text, so an upgrade at level 0 shows that text and not "0".
            labelText.text = GetText("WorldUI_CapitalStructure_Level", GetLevelText());
        }

        void SetUpIcon() => icon.sprite = model.icon;

        /// <summary>
        /// Reuses or creates one slot per reward, indexed from zero. After the loop i equals the
        /// reward count, so three rewards resize the tooltip for three rows and hide any slots from
        /// index three upward.
        /// </summary>
        void SetUpSlots()
        {
            var i = 0;
            var rewards = model.rewards;
            foreach (var slot in rewards)
                GetOrCreate(slots, i++).SetUp(slot);

            resizer.Resize(i);
            HideRest(slots, i);
        }

        string GetLevelText()
        {
            var level = GetBuildingLevel();
            return level <= 0
                ? GetText(Texts.NA)
                : level.ToString();
        }

        int GetBuildingLevel() => this.GetCapitalService().GetUpgradeLevel(model);

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            EnsureComponent(resizer, out resizer);
            EnsureComponent(nameText, out nameText, "Name");
            EnsureComponent(labelText, out labelText, "Label");
            EnsureComponent(icon, out icon, "IconParent/Icon");
            EnsureArray(slots, out slots);

            // Leaves the tooltip inactive after editor setup, so it starts hidden until Show is
            // called.
            SetActive(false);
        }
    }
}
