/*
 * Tracks an order objective that is met once enough hearths have reached a given hub tier. The
 * tier's position in the settings' tier array is the threshold. InitState and Update both recount
 * the hearths whose hubIndex is at or above that position and store the count in the objective
 * state. IsCompleted then compares that count with amount.
 */
using System;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model.Meta;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders;

[Serializable]
public class HubLeveledUpLogic : OrderLogic
{
	public int amount;

	public HubTier tier;

	public override OrderLogicType Type => OrderLogicType.HubLeveledUp;

	public override bool Timed => false;

	public override Sprite Icon => tier?.effect.GetIcon();

	public override Sprite TypeIcon => null;

	public override string DisplayName => tier.displayName.Text;

	public override string Description => GetText(Config.hubLeveledUpLogicDesc.key, amount, tier.displayName);

	public override string GetAmountText()
	{
		return amount.ToString();
	}

	public override string GetAmountText(ObjectiveState state)
	{
		return Serviceable.RichTextService.GetRichRangeText(state.amount, amount);
	}

	public override void InitState(ObjectiveState state)
	{
		Update(state);
	}

	public override bool IsCompleted(ObjectiveState state)
	{
		return state.amount >= amount;
	}

	public override void Complete()
	{
	}

	public void Update(ObjectiveState state)
	{
		// Example: if tier sits at index 2 of hubsTiers, hearths at hubIndex 2 or 3 count and a
		// hearth at 1 does not.
		state.amount = Serviceable.BuildingsService.Hearths.Values.Count((Hearth h) => h.state.hubIndex >= Array.IndexOf(Serviceable.Settings.hubsTiers, tier));
	}

	public override bool CanBePicked()
	{
		// The order is offered only when meta perks have unlocked more hubs than the tier's index.
		return Serviceable.MetaStateService.Perks.unlockedHubs > tier.index;
	}
}
