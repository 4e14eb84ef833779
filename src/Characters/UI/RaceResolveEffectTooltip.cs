/*
 * Shows a tooltip for one resolve effect as it applies to a race: name, description, label,
 * impacted villager count, average impact and a maximum equal to the effect's resolve times its
 * stack count. The two Show overloads share their setup; the one taking a target also animates the
 * tooltip into place, while the other only fills and activates it. The resolve texts are tinted
 * red for non-positive effects and green otherwise.
 */
using Rendania.Model;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Rendania.Characters.UI
{
public class RaceResolveEffectTooltip : Tooltip
{
	[SerializeField] Image icon;
	[SerializeField] TMP_Text nameText;
	[SerializeField] TMP_Text labelText;
	[SerializeField] TMP_Text descText;
	[SerializeField] TMP_Text affectedText;
	[SerializeField] TMP_Text affectedCounter;
	[SerializeField] TMP_Text averageResolveCounter;
	[SerializeField] TMP_Text maxResolveCounter;

	[SerializeField] TMP_Text[] resolveTexts;

	RaceModel race;
	ResolveEffectModel model;

	public void Show(RectTransform target, RaceModel race, ResolveEffectModel model)
	{
		if (DebugModes.Assertions)
			Assert.IsNotNull(race);

		this.race = race;

		// This overload assigns race again, then fills and activates the tooltip before the
		// animation starts.
		Show(model, race);

		AnimateShow(target);
	}

	public void Show(ResolveEffectModel model, RaceModel race)
	{
		this.model = model;
		this.race = race;
		SetUpIcon();
		SetUpDynamicTexts();
		SetUpColors(GetStatusColor());

		SetActive(true);
	}

	public void Hide(ResolveEffectModel model)
	{
		if (this.model != model) return;

		ForceHide();
	}

	void SetUpIcon()
	{
		icon.sprite = model.icon;
	}

	void SetUpDynamicTexts()
	{
		nameText.text = model.displayName.Text;
		descText.text = model.description.Text;
		labelText.text = model.label.ToString();
		affectedCounter.text = GameMB.ResolveService.GetAmountOfImpacted(race.Name, model).ToString();
		averageResolveCounter.text =
			MB.RichTextService.GetFormatedCounter(
				GameMB.ResolveService.GetRoundedAverageResolveImpact(race.Name, model));
		maxResolveCounter.text = GetMaxCounter();
	}

	string GetMaxCounter()
	{
		// Effects flagged as infinite skip the stack math and show the infinity sign.
		if (model.displayAsInfinite) return "∞";
		return MB.RichTextService.GetFormatedCounter(model.resolve * GetStacks());
	}

	/// <summary>
	/// Global stacks win over race stacks, and 1 is the fallback. Example: resolve 2, no global
	/// stacks and 3 race stacks give a maximum of 6.
	/// </summary>
	int GetStacks()
	{
		int globalStacks = GameMB.ResolveService.GetGlobalEffectStacks(model);
		if (globalStacks > 0)
			return globalStacks;
		int raceStacks = GameMB.ResolveService.GetRaceEffectStacks(race.Name, model);
		if (raceStacks > 0)
			return raceStacks;
		return 1;
	}

	void SetUpColors(Color color)
	{
		foreach (var text in resolveTexts)
			text.color = color;
	}

	Color GetStatusColor()
	{
		// Zero counts as negative here, so a zero-resolve effect is tinted red.
		if (model.resolve <= 0)
			return MB.Prefabs.LightRed;
		else
			return MB.Prefabs.LightGreen;
	}

	protected override float GetShowDelay()
	{
		return MB.Settings.tooltipsConfig.raceResolveDelay;
	}

	protected override void EditorSetUp()
	{
		base.EditorSetUp();
		this.EnsureComponent(icon, out icon, "IconParent/Icon");
		this.EnsureComponent(nameText, out nameText, "Name");
		this.EnsureComponent(labelText, out labelText, "Label");
		this.EnsureComponent(descText, out descText, "Desc");

		this.EnsureComponent(affectedText, out affectedText, "StatusTexts/Affected");

		this.EnsureComponent(affectedCounter, out affectedCounter, "StatusTexts/Affected/Counter");

		this.EnsureComponent(averageResolveCounter, out averageResolveCounter, "ResolveTexts/Average/Counter");
		this.EnsureComponent(maxResolveCounter, out maxResolveCounter, "ResolveTexts/Max/Counter");

		this.EnsureArray(resolveTexts, out resolveTexts, "ResolveTexts");

		// Leaves the tooltip inactive after editor setup; Show activates it.
		SetActive(false);
	}
}
}
