/*
 * Breaks a race's target resolve into its sum, the race's initial resolve and the raw positive and
 * negative changes, rounding each for display. Show fills all four texts from live resolve service
 * values before animating, and only the sum and base values are colored.
 */
using Rendania.Model;
using TMPro;
using UnityEngine;

namespace Rendania.Characters.UI
{
public class RaceTargetResolveTooltip : Tooltip
{
	[SerializeField] TMP_Text sumCounter;
	[SerializeField] TMP_Text baseResolveCounter;
	[SerializeField] TMP_Text positiveCounter;
	[SerializeField] TMP_Text negativeCounter;

	RaceModel race;

	public void Show(RectTransform target, RaceModel race)
	{
		this.race = race;
		SetUpTexts();
		AnimateShow(target);
	}

	void SetUpTexts()
	{
		sumCounter.text = FormatCounter(GameMB.ResolveService.GetTargetResolveFor(race.Name), true, true);
		baseResolveCounter.text = FormatCounter(race.initialResolve, true);
		positiveCounter.text = FormatCounter(GameMB.ResolveService.GetRawResolveChangeFor(race.Name, true), false);
		negativeCounter.text = FormatCounter(GameMB.ResolveService.GetRawResolveChangeFor(race.Name, false), false);
	}

	string FormatCounter(float amount, bool colored, bool forceNoPlus = false)
	{
		// With debug mode and the resolve debug flag on, raw unrounded values are printed instead;
		// for example, 3.5 becomes 03.5000.
		if (MB.IsDebugMode && MB.Settings.resolveConfig.debugResolveValues)
			return amount.ToString("00.0000");

		// Uncolored counters serve the positive and negative totals.
		if (!colored)
			return MB.RichTextService.GetFormatedCounter(amount.RoundToIntMath(), forceNoPlus: false);
		return MB.RichTextService.GetColoredCounter(amount.RoundToIntMath(), forceNoPlus: false);
	}

	protected override void EditorSetUp()
	{
		base.EditorSetUp();
		this.EnsureComponent(sumCounter, out sumCounter, "Sum/Counter");
		this.EnsureComponent(baseResolveCounter, out baseResolveCounter, "Base/Counter");
		this.EnsureComponent(positiveCounter, out positiveCounter, "PositiveTotal/Counter");
		this.EnsureComponent(negativeCounter, out negativeCounter, "NegativeTotal/Counter");
	}
}
}
