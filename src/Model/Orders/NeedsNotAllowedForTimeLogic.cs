/*
 * Tracks a timed objective: for time seconds, none of the listed needs may be permitted for one
 * race. Update asks the needs service about each need. Complying holds only while every listed
 * need is forbidden, and complyTime grows only while canCount is true. GetProblems reports any
 * listed need the race does not have.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders;

[Serializable]
public class NeedsNotAllowedForTimeLogic : OrderLogic
{
	public RaceModel race;

	public NeedModel[] needs;

	public float time;

	public Sprite icon;

	public LocaText displayName;

	public LocaText description;

	public LocaText objectiveText;

	public override OrderLogicType Type => OrderLogicType.NeedsNotAllowedForTime;

	public override bool Timed => true;

	public override Sprite Icon => icon;

	public override Sprite TypeIcon => null;

	public override string DisplayName => displayName.Text;

	public override string Description => GetDescription();

	private string GetDescription()
	{
		// The description is formatted with the race's plural name, a comma-separated list of the
		// needs, and the duration.
		return GetText(description.key, race.pluralName, GetNeedsList(), time);
	}

	private string GetNeedsList()
	{
		StringBuilder stringBuilder = new StringBuilder();
		foreach (NeedModel needModel in needs)
		{
			stringBuilder.Append(needModel.DisplayName);
			// The separator goes only between names. Example: needs A, B and C give "A, B, C".
			if (needModel != needs.Last())
			{
				stringBuilder.Append(", ");
			}
		}
		return stringBuilder.ToString();
	}

	public override string GetAmountText()
	{
		// There is no count to show for this objective, so no static amount text is given.
		return null;
	}

	public override string GetAmountText(ObjectiveState state)
	{
		if (state.completed)
		{
			return DoneText;
		}
		if (state.complyTime > 0f)
		{
			return Serviceable.RichTextService.GetMinSecTimer(time - state.complyTime);
		}
		// Before the timer starts there is nothing to count, so null is returned instead of a
		// range.
		return null;
	}

	public override void InitState(ObjectiveState state)
	{
	}

	public override bool IsCompleted(ObjectiveState state)
	{
		if (!state.completed)
		{
			return state.complyTime >= time;
		}
		return true;
	}

	public override void Complete()
	{
	}

	public void Update(ObjectiveState state, float delta)
	{
		if (!state.completed)
		{
			state.complying = IsComplying();
			state.complyTime = (state.canCount ? (state.complyTime + delta) : 0f);
		}
	}

	private bool IsComplying()
	{
		foreach (NeedModel need in needs)
		{
			// One permitted need is enough to break compliance. With an empty needs array the loop
			// finds nothing and compliance holds.
			if (Serviceable.NeedsService.IsPermited(race, need))
			{
				return false;
			}
		}
		return true;
	}

	public override bool CanBePicked()
	{
		// The order is offered only when meta perks enable consumption control and the race is
		// present.
		if (Serviceable.MetaPerksService.IsConsumptionControlEnabled())
		{
			return Serviceable.RacesService.HasRace(race);
		}
		return false;
	}

	public override List<string> GetProblems()
	{
		List<string> list = new List<string>();
		foreach (NeedModel needModel in needs)
		{
			if (!race.needs.Contains(needModel))
			{
				// Each problem names the race and the need it lacks, so a misconfigured order can
				// be traced.
				list.Add(race.Name + " has no need " + needModel.Name);
			}
		}
		return list;
	}
}
