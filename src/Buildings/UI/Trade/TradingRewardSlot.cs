/*
 * Shows one effect for sale in the trade panel, priced in trade currency. The price is the
 * effect's currency value rounded with RoundToInt. It is green when storage holds that much trade
 * currency, red otherwise, and hidden once the effect is sold. A click without enough currency
 * only plays a fail sound. Otherwise the slot plays the completed sound, invokes the callback with
 * the effect, and redraws price and button.
 */
using System;
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Trade
{
	public class TradingRewardSlot : GameMB
	{
		[SerializeField]
		private EffectSlot rewardlot;

		[SerializeField]
		private Button button;

		[SerializeField]
		private TMP_Text price;

		private EffectModel effect;

		/// <summary>
		/// Sold effects get a disabled button and a hidden price.
		/// </summary>
		private bool isSold;

		private Action<EffectModel> clickCallback;

		private void Start()
		{
			StartButton();
		}

		private void StartButton()
		{
			// Added once in Start. OnClick uses the effect and callback stored by the latest
			// SetUp.
			button.AddCallback(OnClick);
		}

		public void SetUp(EffectModel effect, bool isSold, Action<EffectModel> clickCallback)
		{
			this.effect = effect;
			this.isSold = isSold;
			this.clickCallback = clickCallback;
			SetUpSlot();
			SetUpPrice();
			SetUpButton();
			SetActive(active: true);
		}

		private void SetUpSlot()
		{
			rewardlot.SetUp(effect);
		}

		private void OnClick()
		{
			if (!CanAfford())
			{
				PlayFailedClickSound();
				return;
			}
			PlayCompletedSound();
			clickCallback(effect);
			// Redrawn after the callback because the purchase can change the available currency
			// and therefore the price colour.
			SetUpPrice();
			SetUpButton();
		}

		private static void PlayCompletedSound()
		{
			MB.SoundsManager.PlaySoundEffect(MB.Sounds.TraderTransactionCompleted);
		}

		private void SetUpButton()
		{
			button.interactable = !isSold;
		}

		private void SetUpPrice()
		{
			price.text = string.Format("{0} {1}", GetAmberPrice(), MB.Settings.tradeCurrency.GetTextIcon());
			price.color = (CanAfford() ? Colors.LightGreen : Colors.LightRed);
			price.SetActive(!isSold);
		}

		private bool CanAfford()
		{
			// Affordability means storage can supply the rounded price in the configured trade
			// currency.
			return StorageService.GetStorage().IsAvailable(new Good(MB.Settings.tradeCurrency.Name, GetAmberPrice()));
		}

		private int GetAmberPrice()
		{
			return TradeService.GetValueInCurrency(effect).RoundToInt();
		}

		private void EditorSetUp()
		{
			EnsureComponent(rewardlot, out rewardlot);
			EnsureComponent(button, out button);
			EnsureComponent(price, out price, "Price");
		}
	}
}
