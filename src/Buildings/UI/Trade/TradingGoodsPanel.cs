/*
 * Edits a trading offer in which each TradingGood splits its Sum between storageAmount and
 * offeredAmount. The panel lists stored and offered goods in separate slot lists, plus effect
 * rewards for sale and a price label. Every change to a good goes through SetNewOffer, which
 * rewrites the split, redraws all lists and the price, and notifies the owner through
 * offerChangedCallback. A left click opens a slider, a right click moves the whole good to the
 * other side, and a middle click asks autoSource for an amount. showSellValue switches the price
 * between sell value and buy value.
 */
using System;
using System.Collections.Generic;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Model.Trade;
using Rendania.View;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;

namespace Rendania.Buildings.UI.Trade
{
	public class TradingGoodsPanel : GameMB
	{
		[SerializeField]
		private List<TradingGoodSlot> offerSlots;

		[SerializeField]
		private List<TradingGoodSlot> storageSlots;

		[SerializeField]
		private List<TradingRewardSlot> effectsSlots;

		[SerializeField]
		private TMP_Text priceText;

		[SerializeField]
		private SimpleTooltipRemoteTrigger priceTextTrigger;

		[SerializeField]
		private GoodSlider goodSlider;

		[SerializeField]
		private bool showSellValue = true;

		/// <summary>
		/// Passed to TradeService.CompleteTrade when an effect reward is bought.
		/// </summary>
		private TraderVisitState visit;

		private Action offerChangedCallback;

		/// <summary>
		/// Maps a good name to a suggested offered amount. It is used by middle clicks and handed
		/// to the slider.
		/// </summary>
		private Func<string, int> autoSource;

		/// <summary>
		/// Maps an effect name to its sold flag. The dictionary's enumeration order decides the
		/// order of the effect slots.
		/// </summary>
		private Dictionary<string, bool> effects;

		public TradingOffer Offer { get; private set; }

		private void Start()
		{
			priceTextTrigger.SetUp(GetFullPriceText);
		}

		public void SetUp(TraderVisitState visit, TradingOffer offer, Dictionary<string, bool> effects, Func<string, int> autoSource, Action offerChangedCallback)
		{
			this.visit = visit;
			Offer = offer;
			this.effects = effects;
			this.autoSource = autoSource;
			this.offerChangedCallback = offerChangedCallback;
			Refresh();
		}

		public void HideSlider()
		{
			goodSlider.ForceHide();
		}

		public void Refresh()
		{
			UpdateStorageSlots();
			UpdateOfferSlots();
			UpdateEffects();
			SetUpPriceText();
		}

		private void UpdateStorageSlots()
		{
			int slotIndex = 0;
			// A good with both amounts above zero shows up in both the storage list and the offer
			// list.
			foreach (TradingGood value in Offer.goods.Values)
			{
				if (value.storageAmount > 0)
				{
					// Slots are reused by index; HideRest then hides every slot from slotIndex onward so
					// stale entries from a larger earlier offer vanish.
					GetOrCreate(storageSlots, slotIndex++).SetUp(value.ToStored(), OnSlotClicked, OnStorageSlotRightClicked, OnSlotMiddleClicked);
				}
			}
			HideRest(storageSlots, slotIndex);
		}

		private void UpdateOfferSlots()
		{
			int slotIndex = 0;
			foreach (TradingGood value in Offer.goods.Values)
			{
				if (value.offeredAmount > 0)
				{
					GetOrCreate(offerSlots, slotIndex++).SetUp(value.ToOffered(), OnSlotClicked, OnOfferSlotRightClicked, OnSlotMiddleClicked);
				}
			}
			HideRest(offerSlots, slotIndex);
		}

		private void UpdateEffects()
		{
			int slotIndex = 0;
			foreach (KeyValuePair<string, bool> effect in effects)
			{
				GetOrCreate(effectsSlots, slotIndex++).SetUp(MB.Settings.GetEffect(effect.Key), effect.Value, OnEffectClicked);
			}
			HideRest(effectsSlots, slotIndex);
		}

		private void OnStorageSlotRightClicked(TradingGoodSlot slot)
		{
			TradingGood tradingGood = Offer.goods[slot.GoodName];
			// Offers the whole good. For example, Sum 10 becomes 10 offered and 0 in storage.
			SetNewOffer(tradingGood, tradingGood.Sum);
		}

		private void OnOfferSlotRightClicked(TradingGoodSlot slot)
		{
			// Returns the whole good to storage by offering zero.
			SetNewOffer(Offer.goods[slot.GoodName], 0);
		}

		private void OnSlotMiddleClicked(TradingGoodSlot slot)
		{
			TradingGood arg = Offer.goods[slot.GoodName];
			// If autoSource returns 4 for a good with Sum 10, the split becomes 4 offered and 6
			// stored.
			SetNewOffer(arg, autoSource(slot.GoodName));
		}

		private void OnEffectClicked(EffectModel effect)
		{
			TradeService.CompleteTrade(visit, effect);
			// Redraws everything and notifies the owner after the purchase, the same way a good
			// change is handled.
			UpdateOffer();
		}

		private void OnSlotClicked(TradingGoodSlot slot)
		{
			TradingGood tradingGood = Offer.goods[slot.GoodName];
			// The slider is anchored to the clicked slot and starts at the current offeredAmount.
			// The closure keeps the TradingGood, so the confirmed amount goes through SetNewOffer
			// for that good.
			goodSlider.Show(slot.GetRectTransform(), tradingGood.ToSum(), tradingGood.offeredAmount, showSellValue, autoSource, delegate(int amount)
			{
				SetNewOffer(tradingGood, amount);
			});
		}

		private void SetNewOffer(TradingGood tradingGood, int amount)
		{
			// Storage takes whatever is not offered, which keeps Sum unchanged. amount is expected
			// to lie between 0 and Sum.
			tradingGood.storageAmount = tradingGood.Sum - amount;
			tradingGood.offeredAmount = amount;
			UpdateOffer();
		}

		private void UpdateOffer()
		{
			Refresh();
			offerChangedCallback();
		}

		private void SetUpPriceText()
		{
			priceText.text = GetSimplifedPriceText();
		}

		private string GetSimplifedPriceText()
		{
			if (showSellValue)
			{
				// Both price values use n2 formatting, meaning two decimals with group separators.
				return $"{TradeService.GetValueInCurrency(Offer):n2} {MB.Prefabs.tradeCurrencyAlphaIconText}";
			}
			return $"{TradeService.GetBuyValueInCurrency(Offer):n2} {MB.Prefabs.tradeCurrencyAlphaIconText}";
		}

		private string GetFullPriceText()
		{
			if (showSellValue)
			{
				return $"{TradeService.GetValueInCurrency(Offer):n2}{MB.Prefabs.tradeCurrencyAlphaIconText}";
			}
			// In buy mode the tooltip shows the base value plus the trader's margin. For example,
			// a value of 12.5 and a buy value of 15 give "12.50+ 2.50" followed by the currency
			// icon.
			return $"{TradeService.GetValueInCurrency(Offer):n2}+ {GetTraderMargin():n2}{MB.Prefabs.tradeCurrencyAlphaIconText}";
		}

		private float GetTraderMargin()
		{
			// The margin is the buy value minus the base value of the same offer.
			return TradeService.GetBuyValueInCurrency(Offer) - TradeService.GetValueInCurrency(Offer);
		}

		private void EditorSetUp()
		{
			EnsureComponent(goodSlider, out goodSlider, "GoodSlider", 2);
			EnsureComponent(priceText, out priceText, "PriceText");
			EnsureComponent(priceTextTrigger, out priceTextTrigger, "PriceText");
			EnsureArray(offerSlots, out offerSlots, "OfferedGoods");
			EnsureArray(storageSlots, out storageSlots, "StoredGoods");
			EnsureArray(effectsSlots, out effectsSlots);
		}
	}
}
