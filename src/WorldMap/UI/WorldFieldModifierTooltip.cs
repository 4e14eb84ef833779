/*
 * Tooltip for a modifier on the world map. It shows the effect's name, its label's display name
 * and a description, and it sets up an effect slot marked as positive or negative from the effect
 * itself. Negative effects get an extra localized line appended to the description.
 */
using Rendania.Model;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;

namespace Rendania.WorldMap.UI
{
    public class WorldFieldModifierTooltip : Tooltip
    {
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text labelText;
        [SerializeField] private TMP_Text descText;
        [SerializeField] private EffectSlot effect;

        public void Show(RectTransform target, ModifierModel modifier, TooltipSettings settings)
        {
            SetUpTexts(modifier);
            SetUpSlot(modifier);
            AnimateShow(target, settings);
        }

        private void SetUpSlot(ModifierModel modifier)
        {
            // The second argument passes the effect's own sign, so the slot shows it as positive
            // or negative.
            effect.SetUp(modifier.effect, modifier.effect.IsPositive);
        }

        private void SetUpTexts(ModifierModel modifier)
        {
            nameText.SetText(modifier.effect.DisplayName);
            labelText.SetText(modifier.effect.label.displayName);
            descText.SetText(GetDescription(modifier));
        }

        /// <summary>
        /// A positive effect shows its description alone. A negative one shows the description, a
        /// newline and the localized rewards suffix.
        /// </summary>
        private string GetDescription(ModifierModel modifier)
        {
            if (modifier.effect.IsPositive)
                return modifier.effect.Description;
            return modifier.effect.Description + "\n" +
                   GetText("WorldUI_FieldTooltip_RewardsSufix");
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(nameText, out nameText, "Content/Name");
            this.EnsureComponent(labelText, out labelText, "Content/Label");
            this.EnsureComponent(descText, out descText, "Content/Desc");
            this.EnsureComponent(effect, out effect, "Content/Effect");
        }
    }
}
