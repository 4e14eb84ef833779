/*
 * Shows one need of one race in the HUD: its icon, the average resolve impact of that need on the
 * race's villagers, and an amount from the need's presentation. Once SetUp has supplied the race
 * and the need, these are refreshed every frame. The icon greys out when the rounded average is
 * zero, and the icon highlight lights up when every villager of the race is affected. Hovering
 * shows the shared need tooltip, and the showingTooltip flag ensures it is hidden on disable or
 * when the slot is set up again.
 */
using Rendania.Characters.UI;
using Rendania.Model;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class RaceNeedSlot : GameMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] Image icon;
        [SerializeField] TMP_Text averageText;
        [SerializeField] TMP_Text goodsText;
        [SerializeField] UIHighlight highlight;
        [SerializeField] RaceNeedSlotTutorialEffect tutorialEffect;

        RaceModel race;
        NeedModel need;

        bool showingTooltip;

        public void SetUp(RaceModel race, NeedModel need)
        {
            this.race = race;
            this.need = need;

            SetUpIcon();
            SetUpTutorialEffect();

            TryHidingTooltip();
            // Refreshes at once, so texts and icon are correct before the next frame's Update.
            Update();
        }

        void SetUpIcon()
        {
            icon.sprite = need.presentation.GetIcon();
        }

        void SetUpTutorialEffect()
        {
            tutorialEffect.SetUp(race);
        }

        void Update()
        {
            var average = GetAverageImpact();
            UpdateTexts(average);
            UpdateIcon(average);
            UpdateHighlight();
        }

        void UpdateTexts(int average)
        {
            var amount = need.presentation.GetAmountFor(race);
            // A zero average shows no counter rather than a 0, and a non-positive amount leaves
            // the goods text empty.
            averageText.text = average == 0 ? "" : RichTextService.GetFormatedCounter(average);
            goodsText.text = amount > 0 ? amount.ToString() : "";
        }

        void UpdateIcon(int average)
        {
            icon.material = average == 0 ? Prefabs.UIGreyscaleMaterial : null;
        }

        void UpdateHighlight()
        {
            highlight.SwitchForceHighlight(ShouldHighlightBeActive());
        }

        bool ShouldHighlightBeActive()
        {
            if (TutorialService.IsActive())
                return false;

            // Without villagers the comparison below would be 0 == 0 and would highlight an empty
            // race, so that case is excluded.
            if (VillagersService.GetRaceAmount(race.Name) == 0)
                return false;

            // E.g. 5 villagers with 5 impacted lights the highlight, while 4 impacted does not.
            return ResolveService.GetAmountOfImpacted(race.Name, need.effect) == VillagersService.GetRaceAmount(race.Name);
        }

        int GetAverageImpact()
        {
            // Rounded to the nearest integer, so an average of 0.4 counts as zero and greys the
            // icon.
            return Mathf.RoundToInt(ResolveService.GetAverageResolveImpact(race.Name, need.effect));
        }

        void TryHidingTooltip()
        {
            if (showingTooltip)
                HideTooltip();
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            ShowTooltip();
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            HideTooltip();
        }

        void ShowTooltip()
        {
            showingTooltip = true;
            GetTooltip()?.Show(RectTransform, race, need);
        }

        void HideTooltip()
        {
            GetTooltip()?.Hide(need);
            showingTooltip = false;
        }

        RaceNeedTooltip GetTooltip()
        {
            return TooltipsService.Get<RaceNeedTooltip>();
        }

        TooltipSettings GetTooltipSettings()
        {
            return GetComponent<TooltipSettingsOverride>()?.settings;
        }

        void OnDisable()
        {
            if (showingTooltip)
                HideTooltip();
        }

        void EditorSetUp()
        {
            this.EnsureComponent(tutorialEffect, out tutorialEffect);
            this.EnsureComponent(icon, out icon, "Icon");
            this.EnsureComponent(averageText, out averageText, "AverageText");
            this.EnsureComponent(goodsText, out goodsText, "GoodsText");
            this.EnsureComponent(highlight, out highlight, "Icon/Highlight");
        }
    }
}
