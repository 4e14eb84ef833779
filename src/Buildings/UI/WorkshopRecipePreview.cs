/*
 * Shows one workshop recipe. It has a goods-set slot for each required set, a combine sign between
 * neighbouring sets, an equals sign with the produced good, and the production time. Each set
 * tracks a picked good, which starts as its first listed good, and pickedGoods holds the names of
 * all picks and is passed to every slot. OnGoodChanged swaps one pick, updates the name set and
 * rebuilds all slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Rendania.View.HUD;

namespace Rendania.Buildings.UI
{
	public class WorkshopRecipePreview : BaseRecipePreview
	{
		[Header("Preview Refs")]
		[SerializeField] private GoodSlot finalGood;
		[SerializeField] private GameObject finalProductSign;
		[SerializeField] private TMP_Text timeText;
		[SerializeField] private List<GoodsSetSlot> setsSlots;

		[Header("Manual Refs")]
		[SerializeField] private List<Transform> combineSigns;

		private WorkshopModel workshop;
		private WorkshopRecipeModel model;
		private readonly HashSet<string> pickedGoods = new();
		private Model.Good[] pickedRecipes;

		private Action interactionCallback;


		public void SetUp(WorkshopModel workshop, WorkshopRecipeModel model)
		{
			this.workshop = workshop;
			this.model = model;
			// The picks must exist before SetUpCache and SetUpRequirements read them by index.
			SetUpPickedRecipes();
			SetUpBaseClass();
			SetUpCache();
			SetUpRequirements();
			SetUpGood();
			SetUpTime();
			SetActive(true);
		}


		public void SetUp(WorkshopModel workshop, WorkshopRecipeModel model, Action interactionCallback)
		{
			this.interactionCallback = interactionCallback;
			SetUp(workshop, model);
		}


		private void SetUpPickedRecipes()
		{
			pickedRecipes = model
				.requiredGoods
				.Select(r => r.goods[0].ToGood())
				.ToArray();
		}


		private void SetUpBaseClass()
		{
			SetUp(model);
		}


		protected override void SetUpName()
		{
			nameText.text = model.producedGood.DisplayName;
		}


		private void SetUpCache()
		{
			// Cleared first so no names from a previous recipe remain. Two sets that pick the same
			// good give one entry.
			pickedGoods.Clear();
			int index = 0;
			foreach (var required in model.requiredGoods)
			{
				pickedGoods.Add(GetGoodPickedAt(index++).name);
			}
		}


		private void SetUpRequirements()
		{
			int index = 0;
			foreach (var requiredGoods in model.requiredGoods)
			{
				GetOrCreate(setsSlots, index)
					.SetUpActive(requiredGoods, GetGoodPickedAt(index), index++,
					pickedGoods, OnGoodChanged, interactionCallback);
			}

			HideRest(setsSlots, index);

			// n sets need n - 1 signs between them; for example, 3 sets show signs 0 and 1. Max
			// keeps HideRest at 0 when there are no sets.
			for (int c = 0; c < index - 1; c++)
			{
				GetOrCreate(combineSigns, c)
					.SetActive(true);
			}

			HideRest(combineSigns, Mathf.Max(0, index - 1));
		}


		private Model.Good GetGoodPickedAt(int index)
		{
			return pickedRecipes[index];
		}


		private void OnGoodChanged(int index, int pickedGood)
		{
			// Takes the old name out and puts the new name in, then rebuilds every slot with the
			// updated picks.
			pickedGoods.Remove(GetGoodPickedAt(index).name);
			pickedRecipes[index] = model.requiredGoods[index].goods[pickedGood].ToGood();
			pickedGoods.Add(GetGoodPickedAt(index).name);

			SetUpRequirements();
		}


		private void SetUpGood()
		{
			// The equals sign shows only when the recipe has inputs.
			finalProductSign.SetActive(model.requiredGoods.Length > 0);
			finalGood.SetUp(model.producedGood.ToGood());
		}


		private void SetUpTime()
		{
			timeText.text = RichTextService.GetMinSecTimer(GetProductionTime());
			timeText.SetActive(true);
		}


		private float GetProductionTime()
		{
			return model.productionTime;
		}


		protected override void EditorSetUp()
		{
			base.EditorSetUp();
			EnsureComponent(finalProductSign, out finalProductSign, "Slots/Equal");
			EnsureComponent(finalGood, out finalGood, "Slots/GoodSlot");
			EnsureComponent(timeText, out timeText, "Time");
			EnsureArray(setsSlots, out setsSlots);
		}
	}
}
