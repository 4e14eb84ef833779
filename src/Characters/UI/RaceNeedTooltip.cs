/*
 * Fills a tooltip describing one need of one race and animates it next to a target rect. Show
 * stores the race and need first, because the icon and text setup read them through the Effect
 * shortcut. The text step takes counts of impacted and unimpacted villagers from the resolve
 * service and the current and maximum resolve impact from the needs service. Hide closes the
 * tooltip only while it still shows the same need.
 */
using Rendania.Model;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Rendania.Characters.UI
{
public class RaceNeedTooltip : Tooltip
{
	[SerializeField] Image icon;
	[SerializeField] TMP_Text nameText;
	[SerializeField] TMP_Text labelText;
	[SerializeField] TMP_Text descText;

	[SerializeField] TMP_Text affectedText;
	[SerializeField] TMP_Text unaffectedText;

	[SerializeField] TMP_Text availableCounter;
	[SerializeField] TMP_Text affectedCounter;
	[SerializeField] TMP_Text unaffectedCountr;

	[SerializeField] TMP_Text averageResolveCounter;
	[SerializeField] TMP_Text maxResolveCounter;

	RaceModel race;
	NeedModel model;

	/// <summary>
	/// Resolve effect of the current need; valid only after Show has assigned model.
	/// </summary>
	ResolveEffectModel Effect => model.effect;

	public void Show(RectTransform target, RaceModel race, NeedModel model)
	{
		// The null check on race runs only when assertion debug mode is on; a null race would
		// otherwise fail later at race.Name.
		if (DebugModes.Assertions)
			Assert.IsNotNull(race);

		this.model = model;
		this.race = race;
		SetUpIcon();
		SetUpDynamicTexts();

		AnimateShow(target);
	}

	public void Hide(NeedModel model)
	{
		// A hide request from a different need is ignored, leaving the current tooltip open.
		if (this.model != model) return;

		ForceHide();
	}

	void SetUpIcon()
	{
		icon.sprite = model.presentation.GetIcon();
	}

	void SetUpDynamicTexts()
	{
		nameText.text = Effect.displayName.Text;
		descText.text = model.Description;
		labelText.text = Effect.label.ToString();
		availableCounter.text = model.presentation.GetAmountFor(race).ToString();
		affectedCounter.text = GameMB.ResolveService.GetAmountOfImpacted(race.Name, Effect).ToString();
		unaffectedCountr.text = GameMB.ResolveService.GetAmountOfNotImpacted(race.Name, Effect).ToString();
		averageResolveCounter.text = MB.RichTextService.GetColoredCounter(GameMB.NeedsService.GetCurrentResolveImpact(race, model));
		maxResolveCounter.text = MB.RichTextService.GetColoredCounter(GameMB.NeedsService.GetMaxResolveImpact(race, model));
	}

	protected override float GetShowDelay()
	{
		return MB.Settings.tooltipsConfig.raceNeedDelay;
	}

	protected override void EditorSetUp()
	{
		base.EditorSetUp();
		this.EnsureComponent(icon, out icon, "IconParent/Icon");
		this.EnsureComponent(nameText, out nameText, "Name");
		this.EnsureComponent(labelText, out labelText, "Label");
		this.EnsureComponent(descText, out descText, "Desc");

		this.EnsureComponent(affectedText, out affectedText, "StatusTexts/Affected");
		this.EnsureComponent(unaffectedText, out unaffectedText, "StatusTexts/Unaffected");

		this.EnsureComponent(availableCounter, out availableCounter, "StatusTexts/Available/Counter");
		this.EnsureComponent(affectedCounter, out affectedCounter, "StatusTexts/Affected/Counter");
		this.EnsureComponent(unaffectedCountr, out unaffectedCountr, "StatusTexts/Unaffected/Counter");

		this.EnsureComponent(averageResolveCounter, out averageResolveCounter, "ResolveTexts/Average/Counter");
		this.EnsureComponent(maxResolveCounter, out maxResolveCounter, "ResolveTexts/Max/Counter");
	}
}
}
