/*
 * Timed order objective: keep one race's resolve at or above its initial resolve plus
 * amountAboveBase for time seconds. Update refreshes the rounded resolve and the complying flag.
 * It grows complyTime by delta only while state.canCount is true and resets it to 0 otherwise.
 * IsCompleted checks complyTime against time, and once the state is marked completed Update stops
 * changing it.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Orders
{
	[Serializable]
	public class DynamicRaceResolveForTimeLogic : OrderLogic
	{
		/// <summary>
		/// The slider limits the index to 0–2; GetRace reads it from the settings race list outside
		/// a game and from the races service during one.
		/// </summary>
		[Range(0f, 2f)]
		public int raceIndex;

		public int amountAboveBase;

		public float time;

		public override OrderLogicType Type => OrderLogicType.DynamicRaceResolveForTime;

		public override bool Timed => true;

		public override Sprite Icon => GetRace().raceResolveIcon;

		public override Sprite TypeIcon => null;

		public override string DisplayName => GetName();

		public override string Description => GetDescription();

		private string GetName()
		{
			return GetText(Config.raceResolveForTimeName.key, GetRace().pluralName.Text);
		}

		private string GetDescription()
		{
			return GetText(Config.raceResolveForTimeDesc.key, GetRace().pluralName.Text, GetResolveAmount(), time);
		}

		public override string GetAmountText()
		{
			return GetResolveAmount().ToString();
		}

		public override string GetAmountText(ObjectiveState state)
		{
			if (state.completed)
			{
				return DoneText;
			}
			if (state.complyTime > 0f)
			{
				// Shows the time left, e.g. time 60 and complyTime 15 displays 45 seconds as
				// minutes and seconds.
				return Rendania.Services.Serviceable.RichTextService.GetMinSecTimer(time - state.complyTime);
			}
			return Rendania.Services.Serviceable.RichTextService.GetRichRangeText(state.amount, GetResolveAmount());
		}

		public override void InitState(ObjectiveState state)
		{
			state.amount = GetCurrentAmount();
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
				state.amount = GetCurrentAmount();
				state.complying = state.amount >= GetResolveAmount();
				state.complyTime = (state.canCount ? (state.complyTime + delta) : 0f);
			}
		}

		private int GetCurrentAmount()
		{
			return Rendania.Services.Serviceable.ResolveService.GetRoundedResolveFor(GetRace().Name);
		}

		public override bool CanBePicked()
		{
			return true;
		}

		private RaceModel GetRace()
		{
			if (!Rendania.Services.Serviceable.IsGameActive)
			{
				return Rendania.Services.Serviceable.Settings.Races[raceIndex];
			}
			return Rendania.Services.Serviceable.RacesService.Races[raceIndex];
		}

		private int GetResolveAmount()
		{
			// Rounded initial resolve plus the offset, e.g. 4.6 rounds to 5 and amountAboveBase 3
			// gives a target of 8.
			return Mathf.RoundToInt(GetRace().initialResolve) + amountAboveBase;
		}
	}
}
