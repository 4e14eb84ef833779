/*
 * Shows a race's target resolve as a colored counter refreshed through the registered update, and
 * opens the target resolve tooltip while the pointer is over it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.Characters.UI
{
public class RaceTargetResolveCounter : GameMB, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField] TMP_Text counter;

	Model.RaceModel race;

	RaceTargetResolveTooltip tooltip;

	public void SetUp(Model.RaceModel race, RaceTargetResolveTooltip tooltip)
	{
		this.race = race;
		this.tooltip = tooltip;
		SetUpUpdate(SelfUpdate);
	}

	void SelfUpdate()
	{
		UpdateRaceImpactCounter();
	}

	void UpdateRaceImpactCounter()
	{
		counter.text = MB.RichTextService.GetColoredCounter(GameMB.ResolveService.GetTargetResolveFor(race.Name),
			forceNoPlus: false);
	}

	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		tooltip.Show(RectTransform, race);
	}

	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		tooltip.ForceHide();
	}

	void OnDisable()
	{
		// Covers a disable before SetUp has supplied a tooltip; an open tooltip is closed when the
		// counter goes away.
		if (tooltip != null)
			tooltip.ForceHide();
	}

	void EditorSetUp()
	{
		this.EnsureComponent(counter, out counter, "Counter");
	}
}
}
