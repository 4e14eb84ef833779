/*
 * Displays one stored ingredient with a remove button. SetUp stores the good and a callback, and a
 * click passes that good back to the owner's callback, so the slot keeps no removal logic of its
 * own.
 */
using Rendania.Model;
using Rendania.View.HUD;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
	public class IngredientsStorageSlot : GameMB
	{
		[SerializeField] private Button removeButton;
		[SerializeField] private GoodSlot goodSlot;

		private Good good;
		private Action<Good> removeCallback;

		private void Start() => removeButton.AddCallback(OnClick);

		public void SetUp(Good good, Action<Good> removeCallback)
		{
			this.good = good;
			this.removeCallback = removeCallback;
			goodSlot.SetUp(good);
			SetActive(true);
		}

		/// <summary>
		/// This needs SetUp to have run, because removeCallback is only assigned there.
		/// </summary>
		private void OnClick() => removeCallback.Invoke(good);

		/// ----

		private void EditorSetUp()
		{
			this.EnsureComponent(ref goodSlot);
			this.EnsureComponent(ref removeButton, "Button");
		}
	}
}
