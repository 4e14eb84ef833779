/*
 * Tooltip for a single resolve effect. It fills in the icon, name, label, description and the
 * villager's resolve change from that effect. It tints every text in resolveTexts red or green
 * according to the sign of the effect's base resolve. The three-argument Show stores the villager
 * and model, fills the content, then animates the tooltip next to the target. Hide only closes the
 * tooltip if it is still showing the model it is given.
 */
using Rendania.Model;
using Rendania.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace Rendania.Characters.Villagers
{
    public class ResolveEffectTooltip: Tooltip
    {
        [SerializeField] Image icon;
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text labelText;
        [SerializeField] TMP_Text descText;
        [SerializeField] TMP_Text resolveCounter;
        [SerializeField] TMP_Text[] resolveTexts;

        private Villager villager;
        private ResolveEffectModel model;


        public void Show(RectTransform target, Villager villager, ResolveEffectModel model)
        {
            this.villager = villager;
            this.model = model;
            // SetUpDynamicTexts reads the villager field, so the one-argument Show relies on a
            // villager having been stored by an earlier call.
            Show(model);
            AnimateShow(target);
        }


        public void Show(ResolveEffectModel model)
        {
            this.model = model;

            SetUpIcon();
            SetUpDynamicTexts();
            SetUpColors(GetStatusColor());
            SetActive(true);
        }


        public void Hide(ResolveEffectModel model)
        {
            // This is a reference comparison, so a hide request for an effect that is no longer
            // displayed is ignored.
            if (this.model != model) return;
            ForceHide();
        }


        private void SetUpIcon()
        {
            icon.sprite = model.icon;
        }


        private void SetUpDynamicTexts()
        {
            nameText.text = model.displayName.Text;
            descText.text = model.description.Text;
            labelText.text = model.label.ToString();
            // The counter shows the villager-specific impact, while GetStatusColor judges the
            // model's base resolve; the two can differ.
            resolveCounter.text = RichTextService.GetFormatedCounter(villager.GetResolveImpact(model));
        }


        private void SetUpColors(Color color)
        {
            foreach (var text in resolveTexts)
            {
                text.color = color;
            }
        }


        private Color GetStatusColor()
        {
            // Zero counts as negative, so an effect with a base resolve of 0 is tinted red.
            if (model.resolve <= 0)
            {
                return Prefabs.LightRed;
            }
            else
            {
                return Prefabs.LightGreen;
            }
        }


        protected override float GetShowDelay() => Settings.tooltipsConfig.resolveEffectDelay;


        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            EnsureComponent(icon, out icon, "IconParent/Icon");
            EnsureComponent(nameText, out nameText, "Name");
            EnsureComponent(labelText, out labelText, "Label");
            EnsureComponent(descText, out descText, "Desc");
            EnsureComponent(resolveCounter, out resolveCounter, "Resolve/Counter");
            // Collects the texts under "Resolve" into resolveTexts, which SetUpColors tints
            // together.
            EnsureArray(resolveTexts, out resolveTexts, "Resolve");
        }
    }
}
