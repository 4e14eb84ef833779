/*
 * Fills the field preview: summary and caravan panels, effects acting on the field, visible cycle
 * perks, active cycle goals and the seasonal difficulty conditions. Show sets up everything and
 * ends in AdjustToDifficulty. AdjustToDifficulty can also be called alone to redo only the
 * difficulty-dependent parts. Each slot list is filled from index 0 and the leftover slots are
 * hidden, so slots from a previous field are reused.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Goals;
using Rendania.Model.State;
using Rendania.View.HUD;
using Rendania.View.HUD.SeasonConditions;
using Rendania.View.Menu.Pick;
using Rendania.WorldMap.UI.FieldPanel;
using Rendania.WorldMap.UI.Goals;
using TMPro;
using UnityEngine;
using Rendania.View.World.HUD;

namespace Rendania.WorldMap.UI {
public class WorldFieldPanel : WorldMB {
	[SerializeField] SummaryPanel summary;
	[SerializeField] CaravanPickPanel caravans;
	[SerializeField] TMP_Text magnitudeText;

	[SerializeField] List<EffectSlot> fieldEffects;
	[SerializeField] List<CycleEffectSlot> cycleEffects;
	[SerializeField] List<StaticGoalSlot> goalsSlots;
	[SerializeField] List<LockedSeasonEffectSlot> seasonsSlots;
	[SerializeField] List<DurationBar> bars;

	[Header("Text Settings")]
	[SerializeField] string magnitudeOpeningTags = "<size=14><color=#B2A88F>";
	[SerializeField] string magnitudeClosingTags = "</size></color>";

	[Header("Bar Settings")]
	[SerializeField] DurationBarSettings barSettings;

	WorldField field;
	DifficultyModel difficulty;

	#region Setup

	public void Show(WorldField field, DifficultyModel difficulty) {
		this.field = field;
		this.difficulty = difficulty;
		SetUpPanels();
		SetUpEffects();
		SetUpCycleEffects();
		SetUpEventsGoals();
		AdjustToDifficulty(difficulty);
	}

	/// <summary>
	/// Stores the difficulty again, then rebuilds only the season slots, bars and magnitude text;
	/// effects, perks and goals stay as Show set them.
	/// </summary>
	public void AdjustToDifficulty(DifficultyModel difficulty) {
		this.difficulty = difficulty;
		summary.AdjustToDifficulty(difficulty);
		SetUpConditionalEffects();
		SetUpBars();
		SetUpTexts();
	}

	void SetUpPanels() {
		summary.SetUp(field, difficulty);
		caravans.SetUp();
	}

	void SetUpEffects() {
		// Effects are gathered from modifiers influencing the field's position, the biome's
		// effects and early effects, and active cycle events. OrderBy on IsPositive puts false
		// before true, so negative effects come first, and the stable sort keeps the gathering
		// order within each group.
		var effects = MB.WorldStateService.GetModifiersInfluencing(field.CubicPos)
			.Select(m => MB.Settings.GetModifier(m).effect)
			.Concat(field.Biome.effects)
			.Concat(field.Biome.earlyEffects)
			.Concat(MB.WorldStateService.Cycle.activeEventsEffects.Select(MB.Settings.GetEffect))
			.OrderBy(e => e.IsPositive);

		int index = 0;

		foreach (var effect in effects) {
			this.GetOrCreate(fieldEffects, index++).SetUp(effect, effect.IsPositive);
		}

		this.HideRest(fieldEffects, index);
	}

	void SetUpCycleEffects() {
		int index = 0;

		foreach (var state in WorldMB.CyclePerksService.Perks) {
			// Hidden perks are skipped without using an index, so the shown perks fill contiguous
			// slots.
			if (!MB.Settings.GetCycleEffect(state.model).ShowAsModifier) {
				continue;
			}

			SetUpCycleEffectSlot(this.GetOrCreate(cycleEffects, index++), state);
		}

		this.HideRest(cycleEffects, index);
	}

	void SetUpCycleEffectSlot(CycleEffectSlot slot, CyclePerkState state) {
		slot.SetUp(MB.Settings.GetCycleEffect(state.model));
		slot.SetAsLast();
	}

	void SetUpEventsGoals() {
		int index = 0;

		foreach (GoalState goal in MB.WorldStateService.Cycle.activeCycleGoals) {
			this.GetOrCreate(goalsSlots, index++).SetUp(MB.Settings.GetGoal(goal.model));
		}
		
		this.HideRest(goalsSlots, index);
	}

	void SetUpConditionalEffects() {
		int index = 0;
		
		// Positives and negatives share one index run; with 2 positive and 1 negative effects,
		// slots 0 and 1 are positive, slot 2 is negative, and slots from 3 on are hidden.
		for (int i = 0; i < difficulty.positiveEffects; i++) {
			this.GetOrCreate(seasonsSlots, index++).SetUp(true);
		}
		
		for (int i = 0; i < difficulty.negativeEffects; i++) {
			this.GetOrCreate(seasonsSlots, index++).SetUp(false);
		}
		
		this.HideRest(seasonsSlots, index);
	}

	void SetUpBars() {
		// Bar 0 is the Drizzle bar fed the negative count, bar 1 the Storm bar fed the positive
		// count, and any further bars are hidden.
		this.GetOrCreate(bars, 0).SetUp(Season.Drizzle, 0, difficulty.negativeEffects, barSettings);
		this.GetOrCreate(bars, 1).SetUp(Season.Storm, difficulty.positiveEffects, 0, barSettings);
		this.HideRest(bars, 2);
	}

	void SetUpTexts() {
		// The localized header is wrapped in the configurable tags and followed by the magnitude
		// value.
		magnitudeText.text = $"{magnitudeOpeningTags}{GetText("WorldUI_FieldTooltip_SeasonalConditions_MagnitudeHeader")}{magnitudeClosingTags} {difficulty.effectsMagnitude}";
	}

	#endregion

	public EmbarkCaravanState GetPickedCaravan() => WorldMB.WorldBlackboardService.PickedCaravan.Value;

	void EditorSetUp() {
		this.EnsureComponent(ref summary, "Content/SummaryContent");
		this.EnsureComponent(ref caravans, "Content/ModifiersContent/CaravansContent");
		this.EnsureComponent(ref magnitudeText, "Content/ModifiersContent/SeasonalEffects/Magnitude/LevelText");
		this.EnsureComponent(ref summary, "Content/SummaryContent");
		this.EnsureArray(ref bars);

		this.EnsureArray(ref fieldEffects, "Content/ModifiersContent");
		this.EnsureArray(ref cycleEffects, "Content/ModifiersContent");
		this.EnsureArray(ref seasonsSlots);
		this.EnsureArray(ref goalsSlots);
	}

}
}
