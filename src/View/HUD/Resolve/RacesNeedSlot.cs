/*
 * Shows one need family as a row of per-race counts: for each race, how many are impacted and how
 * many are not impacted by that race's need effect. It also shows both totals and the reference
 * need's icon and amount. SetUp fills everything in order: the count arrays are allocated before
 * the per-race pass and summed after it. Hovering the need area shows a model tooltip for the
 * reference need, which is hidden on pointer exit or when the slot is disabled.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.View.UI;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.Resolve {

public class RacesNeedSlot : GameMB {

    [SerializeField] Image icon;
    [SerializeField] TMP_Text positiveSumText;
    [SerializeField] TMP_Text negativeSumText;
    [SerializeField] TMP_Text amountText;
    [SerializeField] TooltipTrigger tooltipTriiger;
    [SerializeField] List<TMP_Text> positiveAmountSlots;
    [SerializeField] List<TMP_Text> negativeAmountSlots;
    
    /// <summary>
    /// SetUp sets this. Its needs array is indexed by each race's position in RacesService.Races.
    /// </summary>
    NeedFamily family;
    /// <summary>
    /// Both arrays hold one entry per race and are reallocated on each SetUp. A race with no need
    /// keeps 0, so it adds nothing to the sums.
    /// </summary>
    int[] affectedAmounts;
    int[] notAffectedAmounts;

    void Start() {
        // AddTo ties these subscriptions to this component's lifetime.
        tooltipTriiger.OnPointerEnter.Subscribe(_ => ShowTooltip()).AddTo(this);
        tooltipTriiger.OnPointerExit.Subscribe(_ => HideTooltip()).AddTo(this);
    }

    public void SetUp(NeedFamily family) {
        this.family = family;
        SetUpIcon();
        SetUpAmount();
        SetUpCache();
        SetUpAmountSlots();
        SetUpSumTexts();
    }

    void SetUpAmount() {
        amountText.text = family.referenceNeed.presentation.GetAmount().ToString();
    }

    void SetUpIcon() {
        icon.sprite = family.referenceNeed.presentation.GetIcon();
    }

    void SetUpCache() {
        affectedAmounts = new int[RacesService.Races.Length];
        notAffectedAmounts = new int[RacesService.Races.Length];
    }

    void SetUpAmountSlots() {
        var counter = 0;
        foreach (var race in RacesService.Races) {
            SetAffectedAmount(race, counter++);
        }

        counter = 0;
        foreach (var race in RacesService.Races) {
            SetNotAffectedAmount(race, counter++);
        }
    }

    /// <summary>
    /// A null need for this race shows the NA text and counts as 0. For example, counts 3, NA and 2
    /// give a positive sum of 5.
    /// </summary>
    void SetAffectedAmount(RaceModel race, int index) {
        if (family.needs[index] == null) {
            affectedAmounts[index] = 0;
            GetOrCreate(positiveAmountSlots, index).text = GetText(Texts.NA);
            return;
        }

        affectedAmounts[index] = ResolveService.GetAmountOfImpacted(race.Name, family.needs[index].effect);
        GetOrCreate(positiveAmountSlots, index).text = affectedAmounts[index].ToString();
    }

    void SetNotAffectedAmount(RaceModel race, int index) {
        if (family.needs[index] == null) {
            notAffectedAmounts[index] = 0;
            GetOrCreate(negativeAmountSlots, index).text = GetText(Texts.NA);
            return;
        }

        // Uses the same per-race indexing and null rule as the impacted counts, but asks for those
        // not impacted.
        notAffectedAmounts[index] = ResolveService.GetAmountOfNotImpacted(race.Name, family.needs[index].effect);
        GetOrCreate(negativeAmountSlots, index).text = notAffectedAmounts[index].ToString();
    }

    void SetUpSumTexts() {
        positiveSumText.text = CountAffected().ToString();
        negativeSumText.text = CountNotAffected().ToString();
    }

    int CountAffected() {
        return affectedAmounts.Sum();
    }

    int CountNotAffected() {
        return notAffectedAmounts.Sum();
    }

    void ShowTooltip() {
        // Does nothing when the tooltip service returns no ModelTooltip.
        TooltipsService.Get<ModelTooltip>()?.Show(tooltipTriiger.GetRectTransform(), family.referenceNeed.DisplayName, family.referenceNeed.Description,
            family.referenceNeed.presentation.GetIcon());
    }

    void HideTooltip() {
        TooltipsService.Get<ModelTooltip>()?.Hide(tooltipTriiger.GetRectTransform());
    }

    /// <summary>
    /// Hides the tooltip so it does not stay open when the slot becomes inactive while hovered.
    /// </summary>
    void OnDisable() {
        HideTooltip();
    }

    void EditorSetUp() {
        EnsureComponent(positiveSumText, out positiveSumText, "Positive/Values/SumText");
        EnsureComponent(negativeSumText, out negativeSumText, "Negative/Values/SumText");
        EnsureComponent(tooltipTriiger, out tooltipTriiger, "NeedAmount");
        EnsureComponent(amountText, out amountText, "NeedAmount/Text");
        EnsureComponent(icon, out icon, "NeedAmount/Icon");
        EnsureArray(positiveAmountSlots, out positiveAmountSlots, "Positive");
        EnsureArray(negativeAmountSlots, out negativeAmountSlots, "Negative");
    }

}

}
