/*
 * Shows one selectable shrine effect. When its charged button fires OnCharged, the slot passes its
 * index to the callback given in SetUp.
 */
using System;
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;

namespace Rendania.Buildings.UI.Shrines
{
	public class ShrineEffectSlot : GameMB, ISlot, IMB
	{
		[SerializeField]
		private ChargedButton button;

		[SerializeField]
		private EffectSlot slot;

		private EffectModel model;

		private int index;

		private Action<int> callback;

		public void SetUp(EffectModel model, int index, Action<int> callback)
		{
			this.model = model;
			this.index = index;
			this.callback = callback;
			SetUpSlot();
			Activate();
		}

		private void SetUpSlot()
		{
			slot.SetUp(model);
		}

		private void Start()
		{
			// Subscribed once in Start. OnClick reads the index and callback stored by the latest
			// SetUp, so a reused slot reports its current position.
			button.OnCharged.Subscribe(OnClick);
		}

		private void OnClick()
		{
			callback(index);
		}

		private void EditorSetUp()
		{
			EnsureComponent(button, out button);
			EnsureComponent(slot, out slot);
		}
	}
}
