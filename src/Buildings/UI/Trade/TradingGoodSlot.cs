/*
 * A good entry in a trade panel that passes left, right and middle clicks to callbacks supplied in
 * SetUp. Each callback receives the slot itself, so the owner can look the good up by GoodName.
 * Listeners are added once in Start and call whatever callbacks the latest SetUp stored, which
 * lets one slot be reused for a different good.
 */
using System;
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using UnityEngine;

namespace Rendania.Buildings.UI.Trade
{
	public class TradingGoodSlot : GameMB
	{
		[SerializeField]
		private GoodSlot goodSlot;

		[SerializeField]
		private MultiButton multiButton;

		private Good good;

		private Action<TradingGoodSlot> onClick;

		private Action<TradingGoodSlot> onRightlick;

		private Action<TradingGoodSlot> onMiddleClick;

		/// <summary>
		/// The key the owning panel uses to find this good in Offer.goods.
		/// </summary>
		public string GoodName => good.name;

		private void Start()
		{
			StartButton();
		}

		private void StartButton()
		{
			multiButton.AddListener(OnClick);
			multiButton.AddRightListener(OnRightClick);
			multiButton.AddMiddleListener(OnMiddleClick);
		}

		public void SetUp(Good good, Action<TradingGoodSlot> onClick, Action<TradingGoodSlot> onRightlick, Action<TradingGoodSlot> onMiddleClick)
		{
			this.good = good;
			this.onClick = onClick;
			this.onRightlick = onRightlick;
			this.onMiddleClick = onMiddleClick;
			SetUpSlot();
			// SetUp also makes the slot visible, so a slot hidden earlier shows again when reused.
			SetActive(active: true);
		}

		private void SetUpSlot()
		{
			goodSlot.SetUp(good);
		}

		private void OnClick()
		{
			onClick(this);
		}

		private void OnRightClick()
		{
			onRightlick(this);
		}

		private void OnMiddleClick()
		{
			onMiddleClick(this);
		}

		private void EditorSetUp()
		{
			EnsureComponent(goodSlot, out goodSlot);
			EnsureComponent(multiButton, out multiButton);
		}
	}
}
