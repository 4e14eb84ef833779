/*
 * Tooltip for a simple seasonal effect, filled from the model passed to Show and then animated
 * beside the target. It shows season and minimum hostility texts, the season icon, and the name,
 * description and label. The icon frame is green or red only while the effect is active; otherwise
 * it uses defaultSeasonColor. IsEffectActive and IsReached are virtual, so a subclass can change
 * when the active look applies.
 */
using Rendania.Model;
using Rendania.View.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.SeasonConditions
{
    public class SeasonSimpleEffectTooltip : Tooltip
    {
        [SerializeField] Image icon;
        [SerializeField] Image frame;
        [SerializeField] Image seasonIcon;
        [SerializeField] TMP_Text labelText;
        [SerializeField] TMP_Text nameText;
        [SerializeField] TMP_Text seasonText;
        [SerializeField] TMP_Text hostilityText;
        [SerializeField] TMP_Text descText;
        [SerializeField] GameObject footnoteParent;
        [Header("Settings")]
        [SerializeField] bool showFootnote = true;
        [Header("Settings")]
        [SerializeField] Color defaultSeasonColor = new Color(0.8f, 0.72f, 0.55f, 1f);

        SimpleSeasonalEffectModel model;

        public void Show(RectTransform target, SimpleSeasonalEffectModel model, TooltipSettings settings = null)
        {
            // The model is stored first because every SetUp helper below reads it.
            this.model = model;

            SetUpIcon();
            SetUpSeasonText();
            SetUpSeasonIcon();
            SetUpStaticTexts();
            SetUpFootnote();
            AnimateShow(target, settings);
        }

        void SetUpSeasonText()
        {
            seasonText.text = GetText("WorldUI_SeasonConditionalEffectTooltip_Season",
                                      model.season.Localize());

            hostilityText.text = GetText("WorldUI_SeasonConditionalEffectTooltip_Hostility",
                                         GetMinHostility());
        }

        /// <summary>
        /// Outside an active game, the model's own hostilityLevel is shown; in game,
        /// SeasonEffectsService's minimum is used, which is the same value the slots display.
        /// </summary>
        int GetMinHostility()
        {
            return !GameMB.IsGameActive ? model.hostilityLevel : SeasonEffectsService.GetMinHostility(model);
        }

        void SetUpSeasonIcon()
        {
            seasonIcon.sprite = MB.Prefabs.GetIconFor(model.season);
        }

        void SetUpIcon()
        {
            icon.sprite = model.effect.GetIcon();
            // The frame colour is set on every Show, so a reused tooltip drops the previous
            // effect's colour.
            frame.color = IsEffectActive() ? GetActiveColor() : defaultSeasonColor;
        }

        void SetUpStaticTexts()
        {
            nameText.SetText(model.effect.DisplayName);
            descText.SetText(model.effect.Description);
            labelText.SetText(MB.Settings.simpleSeasonEffectsLabel.ToString());
        }

        void SetUpFootnote()
        {
            // Footnote visibility comes from the serialized setting and does not depend on the
            // effect.
            footnoteParent.SetActive(showFootnote);
        }

        Color GetActiveColor()
        {
            return model.effect.IsPositive
                ? Colors.LightGreen
                : Colors.LightRed;
        }

        /// <summary>
        /// Active requires both a reached hostility minimum and a match with the current calendar
        /// season.
        /// </summary>
        protected virtual bool IsEffectActive() => IsReached() && model.season == CalendarService.Season;
        protected virtual bool IsReached() => SeasonEffectsService.IsReached(model);

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(icon, out icon, "Content/Icon");
            this.EnsureComponent(frame, out frame, "Content/Icon/Frame");
            this.EnsureComponent(nameText, out nameText, "Content/Name");
            this.EnsureComponent(descText, out descText, "Content/Desc");
            this.EnsureComponent(labelText, out labelText, "Content/Label");
            EnsureComponent(footnoteParent, out footnoteParent, "Content/Footnote");
            this.EnsureComponent(seasonText, out seasonText, "Content/Condition/SeasonText");
            this.EnsureComponent(hostilityText, out hostilityText, "Content/Condition/HostilityText");
            this.EnsureComponent(seasonIcon, out seasonIcon, "Content/Condition/SeasonIcon");
        }
    }
}
