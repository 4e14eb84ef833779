/*
 * Keeps a race's resolve counter text and width current. SetUp stores the race, registers
 * SelfUpdate for repeated refreshes and runs it once at once; each refresh reads the race's
 * current resolve, previewed target and villager count.
 */
using TMPro;
using UnityEngine;

namespace Rendania.Characters.UI
{
public class RaceResolveCounter : GameMB
{
	[Header("Settings")]
	[SerializeField] float defaultWidth = 40;
	[SerializeField] float changeWidth = 90;

	[SerializeField] TMP_Text counter;
	[SerializeField] RectTransform toResize;

	Model.RaceModel race;

	public void SetUp(Model.RaceModel race)
	{
		this.race = race;
		SetUpUpdate(SelfUpdate);
		SelfUpdate();
	}

	void SelfUpdate()
	{
		UpdateRaceImpactCounter();
	}

	void UpdateRaceImpactCounter()
	{
		UpdateCounter(
			GameMB.ResolveService.GetRoundedResolveFor(race.Name),
			GameMB.ResolveService.PreviewTargetResolveFor(race.Name),
			GameMB.VillagersService.GetRaceAmount(race.Name));
	}

	void UpdateCounter(int current, int target, int raceAmount)
	{
		counter.text = GetCounterFor(current, target, raceAmount);
		toResize.sizeDelta = new Vector2(GetWidth(current, target, raceAmount), toResize.sizeDelta.y);
	}

	float GetWidth(int current, int target, int raceAmount)
	{
		// Example: 3 villagers, current 5, target 8 and no tutorial give changeWidth; zero
		// villagers always give defaultWidth.
		if (raceAmount != 0 && !ShouldShowCurrent(current, target))
			return changeWidth;
		return defaultWidth;
	}

	string GetCounterFor(int current, int target, int raceAmount)
	{
		if (raceAmount == 0)
			return "-";

		// During an active tutorial only the current value is shown, even when it differs from the
		// target.
		if (ShouldShowCurrent(current, target))
			return GetResolve(current);

		if (current < target) return GetResolve(current) + " <sprite name=\"arrow_green_right\"> " + GetResolve(target);
		return GetResolve(current) + " <sprite name=\"arrow_red_right\"> " + GetResolve(target);
	}

	bool ShouldShowCurrent(int current, int target)
	{
		return MB.TutorialService.IsActive() || current == target;
	}

	/// <summary>
	/// Non-positive values, values at or above the race's reputation threshold and the rest each
	/// get their own color; the format prints negatives with the hyphen written in its second
	/// section.
	/// </summary>
	string GetResolve(int resolve)
	{
		if (resolve <= 0)
			return $"<color=#FF2A00>{resolve:0;‑0;}</color>";
		if (resolve >= GameMB.ResolveService.GetMinResolveForReputation(race.Name))
			return $"<color=#39B1D6>{resolve:0;‑0;}</color>";
		return $"<color=#52AD11>{resolve:0;‑0;}</color>";
	}

	void EditorSetUp()
	{
		this.EnsureComponent(toResize, out toResize);
		this.EnsureComponent(counter, out counter, "Counter");
	}
}
}
