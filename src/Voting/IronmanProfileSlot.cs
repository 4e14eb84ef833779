/*
 * A profile slot for ironman runs. After the base setup, it fills a status line (in progress, or
 * won or lost with the local end time) and the count of valid losses. It wires two remote tooltips
 * with method groups instead of fixed strings, so their text is built from whatever profile the
 * slot holds when the callbacks run. A slot can be picked only while its run is active. For empty
 * slots, the status, its header and the losses tooltip are hidden.
 */
using System.Collections.Generic;
using System.Text;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Services;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;

namespace Rendania.Voting
{
	public class IronmanProfileSlot : ProfileSlot
	{
		[SerializeField] private TMP_Text statusHeader;
		[SerializeField] private TMP_Text status;
		[SerializeField] private TMP_Text losses;
		[SerializeField] private SimpleTooltipRemoteTrigger lossesTrigger;
		[SerializeField] private SimpleTooltipRemoteTrigger clearTrigger;

		protected override bool CreateAsIronman => true;

		private IronmanConfig Config => MB.Settings.ironmanConfig;

		protected override void Start()
		{
			base.Start();

			// Tooltips are wired once at Start; because the callbacks read profile when called,
			// later SetUp calls need no rewiring.
			StartTooltips();
		}

		private void StartTooltips()
		{
			clearTrigger.SetUp(GetClearTooltipHeader, GetClearTooltipDesc);
			lossesTrigger.SetUp(GetLossesTooltipHeader, GetLossesTooltipDesc);
		}

		public override void SetUp(ProfileData profile, Sprite sprite)
		{
			base.SetUp(profile, sprite);

			SetUpTexts();
		}

		private void SetUpTexts()
		{
			status.text = GetStatusText();
			losses.text = MB.ProfilesService.GetIronmanValidLosses(profile).ToString();
		}

		private string GetStatusText()
		{
			if (profile.isIronmanActive)
				return GetText("MenuUI_ProfilesPopup_Ironman_StatusInProgress");

			// A finished run picks the won or lost key by ironmanResult and passes the formatted
			// end time as the text argument.
			return GetText(profile.ironmanResult ? "MenuUI_ProfilesPopup_Ironman_WonOn" : "MenuUI_ProfilesPopup_Ironman_LostOn", GetEndTimeDate());
		}

		private string GetEndTimeDate()
		{
			// ironmanEndTime holds milliseconds and is converted to local time, then shown as day,
			// short month name, year, and 24-hour hours and minutes.
			return MB.RichTextService.FormatDate(MB.TimeService.MsToLocalDateTime(profile.ironmanEndTime), "dd MMM yyy HH':'mm");
		}

		protected override bool IsPickable()
		{
			return profile.isIronmanActive;
		}

		protected override string GetClearPopupDesc()
		{
			// The reset text depends on whether enough games have been won; the shortfall version
			// also shows the current win count.
			if (MB.ProfilesService.CanResetIronmanSeed(profile))
				return GetText("GameUI_GameMenu_ResetProgress_PopupDesc_Ironman_EnoughGames");
			return GetText("GameUI_GameMenu_ResetProgress_PopupDesc_Ironman_NotEnoughGames", profile.ironmanGamesWon);
		}

		#region CLEAR TOOLTIP

		private string GetClearTooltipHeader()
		{
			return GetText("GameUI_GameMenu_ResetProgress");
		}

		private string GetClearTooltipDesc()
		{
			return GetText("MenuUI_ProfilesPopup_Ironman_ClearProfileTooltip_Desc", Config.wonGamesToResetSeed, profile.ironmanWorldSeed);
		}

		#endregion

		#region LOSSES TOOLTIP

		private string GetLossesTooltipHeader()
		{
			return GetText("MenuUI_ProfilesPopup_Ironman_LossesTooltip_Header");
		}

		private string GetLossesTooltipDesc()
		{
			return GetText("MenuUI_ProfilesPopup_Ironman_LossesTooltip_Desc", Config.wonGamesToResetSeed, MB.IronmanService.GetMaxFailureRewards(), GetFailuresRewardsText());
		}

		private string GetFailuresRewardsText()
		{
			// Rewards come from the valid-loss count; an empty list shows the not-available text
			// instead of an empty string.
			List<MetaCurrency> rewards = MB.IronmanService.GetFailuresRewards(MB.ProfilesService.GetIronmanValidLosses(profile));
			if (rewards.Count == 0)
				return GetText(Texts.NA);

			StringBuilder sb = new StringBuilder();
			// isFirst is a counter that equals 1 only on the first pass, so every later entry gets
			// a comma before it.
			for (int i = 0, isFirst = 1; i < rewards.Count; i++, isFirst++)
			{
				AppendName(sb, rewards[i], isFirst == 1);
			}

			return sb.ToString();
		}

		private void AppendName(StringBuilder sb, MetaCurrency mc, bool isFirst)
		{
			if (!isFirst)
				sb.Append(", ");

			MetaCurrencyModel model = MB.Settings.GetMetaCurrency(mc.name);
			// Each entry is the amount followed by the good's name with its icon, so two rewards
			// read as "amount name, amount name".
			sb.Append($"{mc.amount} {model.good.GetNameWithIcon()}");
		}

		#endregion

		/// <summary>
		/// Only the status, its header and the losses tooltip follow hasProfile here; the clear
		/// trigger and the loss counter keep whatever state the base leaves them in.
		/// </summary>
		protected override void SwitchContent(bool hasProfile)
		{
			base.SwitchContent(hasProfile);

			status.SetActive(hasProfile);
			statusHeader.SetActive(hasProfile);
			lossesTrigger.SetActive(hasProfile);
		}

		protected override string GetNewProfilePrefix()
		{
			return "#";
		}

		protected override void EditorSetUp()
		{
			base.EditorSetUp();

			this.EnsureComponent(status, out status, "Status");
			this.EnsureComponent(statusHeader, out statusHeader, "StatusHeader");
			this.EnsureComponent(losses, out losses, "Losses/Counter");
			this.EnsureComponent(clearTrigger, out clearTrigger, "Clear");
			this.EnsureComponent(lossesTrigger, out lossesTrigger, "Losses");
		}
	}
}
