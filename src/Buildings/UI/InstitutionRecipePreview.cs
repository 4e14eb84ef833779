/*
 * Shows one institution recipe: the need it serves and, when the recipe consumes a good, a
 * goods-set slot followed by an equals sign. In that slot the player picks which of the required
 * goods to show. The pick starts as the first listed good, and OnGoodChanged replaces it and
 * rebuilds the slot.
 */
using Rendania.View.HUD;
using System.Collections.Generic;
using UnityEngine;
using Good = Rendania.Model.Good;

namespace Rendania.Buildings.UI
{
	public class InstitutionRecipePreview : BaseRecipePreview
	{
		[SerializeField] private GoodsSetSlot setSlot;
		[SerializeField] private NeedSlot needSlot;
		[SerializeField] private GameObject equalSign;

		private Good pickedGood;
		private InstitutionRecipeModel model;

		private readonly HashSet<string> pickedGoods = new();


		public void SetUp(InstitutionRecipeModel model)
		{
			this.model = model;
			// The pick must be set before SetUpSetSlot hands it to the slot.
			SetUpPickedGood();
			SetUpBaseClass();
			SetUpSetSlot();
			SetUpGood();
			SetActive(true);
		}


		private void SetUpPickedGood()
		{
			// A recipe that consumes no good gets Good.None, and its set slot stays hidden.
			pickedGood = model.isGoodConsumed
				? model.requiredGoods.goods[0].ToGood()
				: Good.None;
		}


		private void SetUpBaseClass()
		{
			base.SetUp(model);
		}


		protected override void SetUpName()
		{
			nameText.text = model.servedNeed.DisplayName;
		}


		private void SetUpSetSlot()
		{
			if (!model.isGoodConsumed)
			{
				setSlot.SetActive(false);
				equalSign.SetActive(false);
				return;
			}
			// Slot index 0 is used because there is a single goods set here; OnGoodChanged ignores
			// its index argument.
			setSlot.SetUpActive(model.requiredGoods, GetPickedGood(), 0,
				pickedGoods, OnGoodChanged, null);
			equalSign.SetActive(true);
		}


		private Good GetPickedGood()
		{
			return pickedGood;
		}


		private void OnGoodChanged(int index, int goodIndex)
		{
			pickedGood = model.requiredGoods.goods[goodIndex].ToGood();
			SetUpSetSlot();
		}


		private void SetUpGood()
		{
			needSlot.SetUp(model.servedNeed);
		}


		protected override void EditorSetUp()
		{
			base.EditorSetUp();
			EnsureComponent(setSlot, out setSlot, "Slots/GoodsSetSlot");
			EnsureComponent(needSlot, out needSlot, "Slots/NeedSlot");
			EnsureComponent(equalSign, out equalSign, "Slots/Equal");
		}
	}
}
