/*
 * Shows one trader visit as a world indicator with an icon and a progress bar. The bar drains over
 * the trader's staying time, and the indicator hides itself when the bar reaches 0. Left click
 * focuses the trading building and opens the trader panel. Right click dismisses the indicator,
 * which the controller's Rebuild then skips for this visit.
 */
namespace Rendania.Trade.View
{
	using Rendania.Buildings.UI.Trade;
	using Rendania.Model.State;
	using Rendania.Model.Trade;
	using Rendania.View.UI;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;
	using Image = UnityEngine.UI.Image;

	public class TraderIndicator : GameMB
	{
		[SerializeField]
		MultiButton button;

		[SerializeField]
		Image progressBar;

		[SerializeField]
		Image icon;

		[SerializeField]
		WorldIndicator indicator;

		TraderVisitState visit;

		TraderModel trader;

		void Start()
		{
			SetUpButton();
		}

		void SetUpButton()
		{
			button.AddListener(OnLeftClicked);
			button.AddRightListener(OnRightClicked);
		}

		/// <summary>
		/// The model is resolved before the indicator target and the icon, because both read it.
		/// Update runs once so the bar shows the current fill right away.
		/// </summary>
		public void Show(TraderVisitState visit)
		{
			this.visit = visit;
			SetUpModel();
			ResetProgressBar();
			SetUpIndicator();
			SetUpIcon();
			Update();
			SetActive(true);
		}

		void SetUpModel()
		{
			trader = MB.Settings.GetTrader(visit.trader);
		}

		void SetUpIndicator()
		{
			indicator.SetTarget(GetPos());
		}

		void SetUpIcon()
		{
			icon.sprite = trader.icon;
		}

		void Update()
		{
			UpdateProgressBar();
		}

		void ResetProgressBar()
		{
			progressBar.fillAmount = 1;
		}

		void UpdateProgressBar()
		{
			var progress = CalculateProgress();
			progressBar.fillAmount = progress;
			if (progress <= 0)
			{
				Hide();
			}
		}

		float CalculateProgress()
		{
			// Example: arrival at 20, staying time 100 and GameTime 70 give 1 - 50/100 = 0.5; at
			// GameTime 120 the result is 0 and the indicator hides.
			return 1 - (GameTime - visit.arrivalTime) / trader.stayingTime;
		}

		void OnLeftClicked()
		{
			// Clicks are ignored while building destruction mode is on.
			if (ModeService.BuildingDestructionMode.Value)
			{
				return;
			}
			GameInputService.Focus(GetTargetBuilding());
			TraderPanel.Instance.Show(visit);
		}

		void OnRightClicked()
		{
			// The flag is stored on the visit state, so later rebuilds keep this indicator hidden.
			visit.indicatorDismissed = true;
			Hide();
		}

		public void Hide()
		{
			SetActive(false);
		}

		Rendania.Buildings.Building GetTargetBuilding()
		{
			if (!visit.isExtra)
			{
				// A main visit points at the first trading post; an extra visit points at the
				// building with its sourceId.
				return BuildingsService.TradingPosts.First().Value;
			}
			return BuildingsService.GetBuilding(visit.sourceId);
		}

		Vector3 GetPos()
		{
			return GetTargetBuilding().Center;
		}

		void EditorSetUp()
		{
			this.EnsureComponent(button, out button);
			this.EnsureComponent(indicator, out indicator);
			this.EnsureComponent(progressBar, out progressBar, "ProgressBar");
			this.EnsureComponent(icon, out icon, "Mask/Icon");

			SetActive(false);
		}
	}
}
