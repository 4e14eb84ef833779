/*
 * Binds one storage good row to the stored preferences. The row has a tracking toggle, a limit
 * on/off toggle, and a typed limit value. SetUp fills the slot and toggles and writes the stored
 * limit into the field. Edits are then written straight to StoragePrefsService: the limit is keyed
 * by the good's name, and tracking by the good itself.
 */
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Rendania.WorldMap.UI.CustomGames;

namespace Rendania.Buildings.UI
{
	public class StorageGoodSlot : BaseStorageGoodSlot
	{
		[SerializeField] private GoodSlot slot;
		[SerializeField] private TMP_InputField inputField;
		[SerializeField] private ToggleButton limitToggle;
		[SerializeField] private ToggleButton trackedToggle;
		
		private Good good;

		private void Start()
		{
			StartInputField();
		}

		private void StartInputField()
		{
			inputField.onValueChanged.AddListener(OnValueTyped);
		}

		public override void SetUp(Good good)
		{
			this.good = good;
			SetUpSlot();
			SetUpToggles();
			SetUpInitialValues();

			Activate();
		}

		private void SetUpInitialValues()
		{
			// The text is written without notify so that showing the stored value does not trigger
			// OnValueTyped and write it back.
			inputField.SetTextWithoutNotify(GetLimit().ToString());
		}

		private void SetUpSlot()
		{
			slot.SetUp(good);
		}

		private void SetUpToggles()
		{
			trackedToggle.SetUp(GameMB.StoragePrefsService.IsTracked(good), OnTrackingChanged);
			limitToggle.SetUp(GameMB.StoragePrefsService.IsLimitActive(good.name), OnLimitActivationChanged);
		}

		private void OnTrackingChanged(bool isOn)
		{
			if (isOn)
				GameMB.StoragePrefsService.Track(good);
			else
				GameMB.StoragePrefsService.Untrack(good);
		}

		private void OnLimitActivationChanged(bool isOn)
		{
			if (isOn)
				GameMB.StoragePrefsService.EnableLimit(good.name);
			else
				GameMB.StoragePrefsService.DisableLimit(good.name);
		}

		private void OnValueTyped(string text)
		{
			if (text.IsNone())
			{
				OnValueSet(0);
				return;
			}
			
			// Text that cannot be parsed is ignored, and the stored limit stays as it was.
			if (int.TryParse(text, out int value))
				OnValueSet(value);
		}

		private void OnValueSet(int amount)
		{
			if (GetLimit() == amount)
				return;
			
			// Negative input is clamped, so typing "-5" stores 0. A value equal to the current
			// limit is not written again.
			GameMB.StoragePrefsService.SetLimit(good.name, Mathf.Max(0, amount));
		}

		/// ----

		private int GetLimit()
		{
			return GameMB.StoragePrefsService.GetLimit(good.name);
		}

		/// ----

		private void EditorSetUp()
		{
			this.EnsureComponent(ref slot);
			this.EnsureComponent(ref trackedToggle, "TrackToggle");
			this.EnsureComponent(ref limitToggle, "LimitToggle");
			this.EnsureComponent(ref inputField, "InputField");
		}
	}
}
