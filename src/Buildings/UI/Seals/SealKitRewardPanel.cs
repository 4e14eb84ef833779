/*
 * Shows the reward of the first seal's first uncompleted kit. It refreshes once the game is ready
 * and again after every kit completion, and it deactivates itself once the seal is completed.
 */
using System;
using System.Linq;
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;

namespace Rendania.Buildings.UI.Seals
{
	public class SealKitRewardPanel : GameMB
	{
		[SerializeField]
		private EffectSlot slot;

		private void Start()
		{
			CallWhenGameReady(SetUp);
			PrepareForEvents();
		}

		private void PrepareForEvents()
		{
			GameSealService.OnKitCompleted.Subscribe(SetUp).AddTo(this);
		}

		private void SetUp()
		{
			// The check comes first because a completed seal has no uncompleted kit whose reward
			// could be shown.
			if (GameSealService.IsSealCompleted())
			{
				Deactivate();
				return;
			}
			SetUpSlot();
			Activate();
		}

		private void SetUpSlot()
		{
			slot.SetUp(GetSeal().GetFirstUncompletedKitModel().reward);
		}

		private Seal GetSeal()
		{
			// Uses the first seal in BuildingsService.Seals. First throws if the collection is
			// empty.
			return BuildingsService.Seals.Values.First();
		}

		private void EditorSetUp()
		{
			EnsureComponent(slot, out slot, "Effect Slot");
		}
	}
}
