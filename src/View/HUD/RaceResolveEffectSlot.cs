/*
 * Shows one resolve effect on a race: its icon, the rounded average resolve impact and the count
 * of impacted, refreshed every frame through Unity's Update message. SetUp also calls Update
 * directly so the texts are filled before the slot is activated. Pointer events open and close the
 * shared RaceResolveEffectTooltip, and showingTooltip lets OnDisable force-hide it only when this
 * slot opened it.
 */
using Rendania.Characters.UI;
using Rendania.Model;
using Rendania.Services;
using Rendania.View.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
public class RaceResolveEffectSlot : GameMB, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image icon;
    [SerializeField] private TMP_Text impactText;
    [SerializeField] private TMP_Text counterText;

    RaceModel race;
    ResolveEffectModel effect;
    bool showingTooltip;

    public void SetUp(RaceModel race, ResolveEffectModel effect)
    {
        this.race = race;
        this.effect = effect;

        SetUpIcon();
        Update();
        SetActive(true);
    }

    void SetUpIcon()
    {
        icon.sprite = effect.icon;
    }

    void Update()
    {
        UpdateTexts();
    }

    void UpdateTexts()
    {
        impactText.text = RichTextService.GetFormatedCounter(GetAverageImpact(), false);
        counterText.text = ResolveService.GetAmountOfImpacted(race.Name, effect).ToString();
    }

    int GetAverageImpact()
    {
        if (DebugModes.Assertions)
        {
            Assert.IsNotNull(race, "Race is null for " + name);
            Assert.IsNotNull(ResolveService, "Resolve service is null for " + name);
        }

        // Mathf.RoundToInt rounds halves to even, so an average of 2.5 shows as 2 and 3.5 as 4.
        return Mathf.RoundToInt(ResolveService.GetAverageResolveImpact(race.Name, effect));
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) => ShowTooltip();

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData) => HideTooltip();

    RaceResolveEffectTooltip GetTooltip() => TooltipsService.Get<RaceResolveEffectTooltip>();

    void ShowTooltip()
    {
        showingTooltip = true;
        // The null-conditional calls tolerate TooltipsService returning no tooltip of this type.
        GetTooltip()?.Show(RectTransform, race, effect);
    }

    void HideTooltip()
    {
        GetTooltip()?.Hide(effect);
        showingTooltip = false;
    }

    void OnDisable()
    {
        // The tooltip is force-hidden only if this slot's flag says it opened it, so disabling
        // other slots leaves another slot's tooltip alone.
        if (showingTooltip)
            GetTooltip()?.ForceHide();
    }

    #region EDITOR ONLY

    void EditorSetUp()
    {
        this.EnsureComponent(icon, out icon, "Icon", defaultSiblingIndex: 0);
        this.EnsureComponent(impactText, out impactText, "AverageText", defaultSiblingIndex: 0);
        this.EnsureComponent(counterText, out counterText, "GoodsText", defaultSiblingIndex: 0);
    }
    #endregion
}
}
