/*
 * Fills and shows a tooltip describing one difficulty within a biome: name and description,
 * seasonal effect counts and cost range, hostility multiplier and level count, and one slot per
 * shown ascension modifier. Show stores the difficulty and both configs first, because every later
 * step reads them, and the show animation runs last. The biome overload only pulls the seasons and
 * difficulty configs from the biome. DifficultyTooltipAscensionSlot renders a single modifier
 * under a numbered label.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.View.Tooltips;
using Rendania.View;
using TMPro;
using UnityEngine;

namespace Rendania.WorldMap.UI {

public class DifficultyTooltip : Tooltip {

    [Header("Settings")]
    [SerializeField] float defaultBaseHeight = 345;
    /// <summary>
    /// Base heights for the resizer: the first with the seasonal effect rows visible, the second
    /// with them hidden.
    /// </summary>
    [SerializeField] float noSeasonalEffectsBaseHeight = 258;

    [SerializeField] TMP_Text nameText;
    [SerializeField] TMP_Text descText;
    [SerializeField] TMP_Text negativeEffects;
    [SerializeField] TMP_Text positiveEffects;
    [SerializeField] TMP_Text effectsRange;
    [SerializeField] TMP_Text hostilityMultiplayer;
    [SerializeField] TMP_Text maxHostility;
    [SerializeField] SimpleVerticalResizer resizer;
    [SerializeField] List<DifficultyTooltipAscensionSlot> ascensionSlots;

    DifficultyModel difficulty;
    BiomeDifficultyConfig config;
    SeasonsConfig seasonsConfig;

    public void Show(RectTransform target, TooltipSettings settings, DifficultyModel difficulty, BiomeModel biome,
                     bool showSeasonalEffects = true) {
        Show(target, settings, difficulty, biome.seasons, biome.difficulty, showSeasonalEffects);
    }

    public void Show(RectTransform target, TooltipSettings settings, DifficultyModel difficulty,
                     SeasonsConfig seasonsConfig,
                     BiomeDifficultyConfig config,
                     bool showSeasonalEffects = true) {
        this.difficulty = difficulty;
        this.config = config;
        this.seasonsConfig = seasonsConfig;
        SetUpTexts();
        SetUpStatues();
        SetUpSeasonalEffects(showSeasonalEffects);
        SetUpSlots();
        AnimateShow(target, settings);
    }

    void SetUpTexts() {
        nameText.SetText(difficulty.GetDisplayName());
        descText.SetText(difficulty.GetDescription());
    }

    void SetUpStatues() {
        negativeEffects.SetText(difficulty.negativeEffects.ToString());
        positiveEffects.SetText(difficulty.positiveEffects.ToString());
        effectsRange.SetText(GetEffectsRangeText());
        // Hostility data is looked up in the biome's difficulty config for this difficulty; the
        // maximum shown is its number of levels.
        hostilityMultiplayer.SetText($"x{GetHostility().multiplayer}");
        maxHostility.SetText(GetHostility().levels.Length.ToString());
    }

    void SetUpSeasonalEffects(bool show) {
        // Hides the parent row of each text rather than the text alone, and switches the resizer
        // base height to match.
        negativeEffects.SetParentActive(show);
        positiveEffects.SetParentActive(show);
        effectsRange.SetParentActive(show);
        resizer.SetBaseHeight(show ? defaultBaseHeight : noSeasonalEffectsBaseHeight);
    }

    HostilityDifficulty GetHostility() {
        return config.GetDataFor(difficulty).hostility;
    }

    string GetEffectsRangeText() {
        // Merges simple and conditional effects into (cost, label) pairs sorted by cost, so the
        // range runs from the cheapest label to the dearest; for costs 1, 3 and 2 it shows the
        // labels for 1 and 3. Both lists together must hold at least one effect, since First and
        // Last need a non-empty sequence.
        var ordered = seasonsConfig
            .simpleEffects
            .Select(se => new KeyValuePair<int, LabelModel>(se.difficultyCost, se.costLabel))
            .Concat(
                seasonsConfig.conditionalEffects
                    .Select(ce => new KeyValuePair<int, LabelModel>(ce.difficultyCost, ce.costLabel)))
            .OrderBy(pair => pair.Key);
        return $"{ordered.First().Value} - {ordered.Last().Value}";
    }

    void SetUpSlots() {
        int added = 0;
        if (difficulty.isAscension) {
            foreach (var modifier in difficulty.modifiers) {
                if (!modifier.isShown) {
                    continue;
                }
                this.GetOrCreate(ascensionSlots, added).SetUp(modifier, added++);
            }
        }
        // Non-ascension difficulties leave added at 0, so the tooltip is sized for no slots and
        // the slots from 0 on are hidden.
        resizer.Resize(added);
        this.HideRest(ascensionSlots, added);
    }

    #region Editor
    protected override void EditorSetUp() {
        base.EditorSetUp();
        this.EnsureComponent(ref resizer);
        this.EnsureComponent(ref descText, "Desc");
        this.EnsureComponent(ref nameText, "Name");
        this.EnsureComponent(ref negativeEffects, "StatusTexts/NegativeEffects/Status");
        this.EnsureComponent(ref positiveEffects, "StatusTexts/PositiveEffects/Status");
        this.EnsureComponent(ref effectsRange, "StatusTexts/EffectsRange/Status");
        this.EnsureComponent(ref hostilityMultiplayer, "StatusTexts/HostilityMultiplayer/Status");
        this.EnsureComponent(ref maxHostility, "StatusTexts/MaxHostility/Status");
        this.EnsureArray(ref ascensionSlots);
    }
    #endregion
}

public class DifficultyTooltipAscensionSlot : MB {

    [SerializeField] TMP_Text label;
    [SerializeField] TMP_Text desc;

    public void SetUp(AscensionModifierModel model, int index) {
        // The number is index plus one, written as a Roman numeral or not as TextsService decides.
        label.text = GetText(Rendania.Texts.Ascension) + " " + (index + 1).ToRoman(TextsService.ShouldUseRoman());
        desc.text = model.shortDesc.Text;
        SetActive(true);
    }

    #region Editor
    void EditorSetUp() {
        this.EnsureComponent(ref label);
        this.EnsureComponent(ref desc, "Desc");
    }
    #endregion

}

}
