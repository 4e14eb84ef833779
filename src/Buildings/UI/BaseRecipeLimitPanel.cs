/*
 * Drives a recipe-limit control with a number field, plus and minus buttons, and a lock toggle
 * that switches between a local and a global limit. Subclasses supply the limit, the lock flag,
 * the global value and how a new limit is stored. Start wires the listeners once, and SetUp then
 * paints the current state. Every edit goes through OnValueChanged: it stores the new value first
 * and then repaints the buttons, the text and the lock from the stored limit.
 */
using Rendania.Model;
using Rendania.Services;
using Rendania.View.HUD;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
	public abstract class BaseRecipeLimitPanel : GameMB
	{
		[SerializeField] private Image lockIcon;
		[SerializeField] private Button lockButton;
		[SerializeField] private TMP_InputField input;
		[SerializeField] private Button plusButton;
		[SerializeField] private Button minusButton;
		[SerializeField] private SimpleTooltipRemoteTrigger lockTooltipTrigger;
		
		[Header("Manual Refs")]
		[SerializeField] private Sprite lockedIcon;
		[SerializeField] private Sprite unlockedIcon;
		[SerializeField] private Color lockedColor;
		[SerializeField] private Color unlockedColor;

		protected abstract int Limit { get; }

		protected abstract bool IsLimitLocal { get; set; }

		
		private void Start()
		{
			StartButtons();
			StartTooltipTrigger();
			PrepareForInput();
		}

		private void StartButtons()
		{
			plusButton.AddCallback(OnPlusClicked);
			minusButton.AddCallback(OnMinusClicked);
		}

		private void StartTooltipTrigger()
		{
			lockTooltipTrigger.SetUp(GetLockTooltipDesc);
		}

		private void PrepareForInput()
		{
			input.onValueChanged.AddListener(OnInputChanged);
			lockButton.AddCallback(OnLockClicked);
		}

		public void SetUp()
		{
			SetUpLock();
			RefreshButtons();
			SetUpInput(Limit);
		}

		private void SetUpLock()
		{
			// A local limit shows the unlocked sprite and colour, and a global one shows the
			// locked sprite and colour.
			lockIcon.sprite = IsLimitLocal ? unlockedIcon : lockedIcon;
			input.textComponent.color = IsLimitLocal ? unlockedColor : lockedColor;
		}

		private void SetUpInput(int amount)
		{
			input.text = GetTextFor(amount);
		}

		/// <summary>
		/// Zero is shown as "-" rather than "0".
		/// </summary>
		private string GetTextFor(int current) => current == 0
			? "-"
			: current.ToString();

		private void OnInputChanged(string text)
		{
			if (text.IsNone())
			{
				OnValueChanged(0, isLocalChange: true);
				return;
			}

			// The "-" is stripped, so the zero placeholder becomes empty and fails to parse. Text
			// that cannot be parsed is put back to the current limit without raising this handler
			// again.
			if (!int.TryParse(text.Replace("-", ""), out int value))
			{
				input.SetTextWithoutNotify(GetTextFor(Limit));
				return;
			}

			OnValueChanged(value, isLocalChange: true);
		}

		private void OnValueChanged(int amount, bool isLocalChange)
		{
			// The value is stored before the repaint steps, because they all read Limit. If
			// assigning the text raises this handler again, that call stops at the equality check
			// in ChangeLimit.
			ChangeLimit(Mathf.RoundToInt(amount), isLocalChange);
			RefreshButtons();
			SetUpInput(Limit);
			SetUpLock();
		}

		private void ChangeLimit(int amount, bool isLocalChange)
		{
			if (amount == Limit)
				return;

			ChangeBuildingLimit(amount, isLocalChange);
		}

		private void OnLockClicked()
		{
			if (IsLimitLocal)
				ChangeLimitToGlobal();
			else
				ChangeLimitToLocal();
			
			SetUpLock();
		}

		/// <summary>
		/// Global updates are ignored while the limit is local, so a local override is not
		/// overwritten.
		/// </summary>
		public void GlobalLimitChanged(int amount)
		{
			if (IsLimitLocal)
				return;

			OnValueChanged(amount, false);
		}

		private void ChangeLimitToLocal()
		{
			IsLimitLocal = true;
			SetUpLock();
		}

		private void ChangeLimitToGlobal()
		{
			IsLimitLocal = false;
			// The flag is cleared first so that GlobalLimitChanged lets the global value through,
			// and it is then stored with isLocalChange false.
			GlobalLimitChanged(GetGlobalLimit());
		}

		protected virtual string GetLockTooltipDesc()
		{
			return GetText(
				"GameUI_RecipesPopup_Tooltip_LimitCheckbox", 
				IsLimitLocal ? GetText(Texts.On) : GetText(Texts.Off));
		}

		/// ----

		private void RefreshButtons()
		{
			minusButton.interactable = Limit > 0;
			plusButton.interactable = Limit < MB.Settings.maxProductionLimit;
		}

		/// ----

		private void OnPlusClicked() => OnValueChanged(Mathf.Min(Limit + GetModifiedAmount(), MB.Settings.maxProductionLimit), true);

		private void OnMinusClicked() => OnValueChanged(Mathf.Max(0, Limit - GetModifiedAmount()), true);

		/// ----

		private int GetModifiedAmount()
		{
			// The step is 10 with the "more" modifier, otherwise 5 with control, otherwise 1. For
			// example, at Limit 7 with "more", plus gives min(17, max); at Limit 3 with control,
			// minus gives max(0, -2) = 0.
			if (MB.InputService.IsTriggering(MB.InputConfig.InputModifierMore))
				return 10;

			return MB.InputService.IsTriggering(MB.InputConfig.InputModifierControl) ? 5 : 1;
		}

		private void EditorSetUp()
		{
			this.EnsureComponent(ref plusButton, "Plus");
			this.EnsureComponent(ref minusButton, "Minus");
			this.EnsureComponent(ref input, "InputField");
			this.EnsureComponent(ref lockIcon, "LockIcon");
			this.EnsureComponent(ref lockButton, "LockIcon");
			this.EnsureComponent(ref lockTooltipTrigger, "LockIcon");
		}

		protected abstract int GetGlobalLimit();

		protected abstract void ChangeBuildingLimit(int amount, bool isLocalChange);
	}
}
