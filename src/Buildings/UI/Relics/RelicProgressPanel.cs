/*
 * Shows a relic's requirements and progress: required goods sets with a selectable good per set,
 * order objectives, working effects, a progress bar and the remaining time.
 * RelicProgressPanelResizer sizes the panel. SetUp builds everything once, and Update then
 * refreshes goods, progress, working effects and time every frame. The order and size stay as
 * SetUp left them. Good choices live in row 0 of the relic state's pickedGoods, and the local
 * pickedGoods set mirrors their names for the slots.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.Orders;
using Rendania.View.HUD;
using Rendania.View.HUD.Orders;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Rendania.Buildings.UI.Relics {
public class RelicProgressPanel : GameMB {

	[SerializeField]
	Slider progressBar;

	[SerializeField]
	TMP_Text progressText;
	
	[SerializeField]
	TMP_Text mainWorkingTimeText;

	[SerializeField]
	RelicProgressPanelResizer resizer;

	[SerializeField]
	List<GoodsSetSlot> goodsSlots;

	[SerializeField]
	List<ObjectiveSlot> objectives;

	[SerializeField]
	List<RelicWorkingEffectSlot> workingEffects;

	/// <summary>
	/// Names of the goods currently picked across all sets. SetUpCached rebuilds it and
	/// OnGoodChanged keeps it in step; it is handed to every active slot.
	/// </summary>
	readonly HashSet<string> pickedGoods = new HashSet<string>();

	Relic relic;
	RelicState State => relic.state;
	RelicModel Model => relic.model;

	public void SetUp(Relic relic)
	{
		this.relic = relic;

		SetUpCached();
		SetUpGoods();
		SetUpWorkingEffects();
		SetUpOrder();
		SetUpProgress();
		SetUpTimeText();
		SetUpSize();
		SetActive(true);
	}

	void SetUpCached()
	{
		pickedGoods.Clear();
		int i = 0;
		foreach (GoodsSet goodsSet in relic.GetRequriedGoods()) {
			pickedGoods.Add(GetCurrentGoodFor(i++, goodsSet).name);
		}
	}

	/// <summary>
	/// Before the start, the slots let the player change goods. After the start, they show locked
	/// delivery progress.
	/// </summary>
	void SetUpGoods()
	{
		if (relic.IsInvestigationStarted()) {
			SetUpLocked();
			return;
		}
		
		SetUpActive();
	}

	void SetUpActive()
	{
		// Arguments evaluate left to right. For the first set, GetOrCreate and GetCurrentGoodFor
		// both see 0, and i++ passes 0 as the slot index before i becomes 1.
		int i = 0;
		foreach (GoodsSet goodsSet in relic.GetRequriedGoods()) {
			GetOrCreate(goodsSlots, i)
				.SetUpActive(goodsSet, GetCurrentGoodFor(i, goodsSet), i++, pickedGoods, OnGoodChanged,
				             null);
		}

		HideRest(goodsSlots, i);
	}

	void SetUpLocked()
	{
		int i = 0;
		foreach (GoodsSet goodsSet in relic.GetRequriedGoods()) {
			// Each locked slot shows the amount delivered of the picked good against the amount
			// required.
			GoodRef goodRef = goodsSet.goods[GetPickedIndexFor(i)];
			GetOrCreate(goodsSlots, i)
				.SetUpLocked(
					new Good(goodRef.Name, State.deliveredGoods.GetAmount(goodRef.Name)),
					goodRef.amount
				);
			i++;
		}

		HideRest(goodsSlots, i);
	}

	void SetUpProgress()
	{
		progressBar.value = State.workProgress;
		progressText.text = MB.TextsService.GetPercentage(State.workProgress.RoundToPerc(), false, false);
	}

	void SetUpTimeText()
	{
		mainWorkingTimeText.text = GetText("GameUI_RelicPanel_Requirements_TimeHeader", args: MB.RichTextService.GetMinSecTimer(relic.GetExpectedWorkingTimeLeft()));
	}

	void SetUpSize() => resizer.SetUp(relic);

	void Update()
	{
		SetUpGoods();
		SetUpProgress();
		SetUpWorkingEffects();
		SetUpTimeText();
	}

	Good GetCurrentGoodFor(int setIndex, GoodsSet set) => set.goods[GetPickedIndexFor(setIndex)].ToGood();

	GoodRef GetCurrentGoodFor(int setIndex) => relic.GetRequriedGoods()[setIndex].goods[GetPickedIndexFor(setIndex)];

	/// <summary>
	/// The old pick's name is removed before the new index is written, and the new name is added
	/// after. This keeps the set free of stale entries.
	/// </summary>
	void OnGoodChanged(int setIndex, int goodIndex)
	{
		pickedGoods.Remove(GetCurrentGoodFor(setIndex)
			                   .Name);

		State.pickedGoods[0][setIndex] = goodIndex;

		pickedGoods.Add(GetCurrentGoodFor(setIndex)
			                .Name);
	}

	int GetPickedIndexFor(int setIndex) => State.pickedGoods[0][setIndex];

	void SetUpWorkingEffects()
	{
		int j = 0;
		foreach (EffectModel model in relic.GetWorkingEffects()) {
			// Effects are shown as running only between start and finish.
			GetOrCreate(workingEffects, j++).SetUp(model, relic.IsInvestigationStarted() && !relic.IsInvestigationFinished());
		}

		HideRest(workingEffects, j);
	}

	void SetUpOrder()
	{
		if (!Model.hasOrder) {
			return;
		}
		
		int i = 0;
		// Objective logic i is paired with State.order.objectives[i].
		foreach (OrderLogic logic in Model.orderModel.GetLogics(State.order)) {
			GetOrCreate(objectives, i).SetUp(logic, State.order.objectives[i++]);
		}
		HideRest(objectives, i);
	}

	void EditorSetUp()
	{
		this.EnsureComponent(resizer, out resizer);
		this.EnsureComponent(progressBar, out progressBar, "ProgressBar");
		this.EnsureComponent(progressText, out progressText, "ProgressBar/ProgressText");
		this.EnsureComponent(mainWorkingTimeText, out mainWorkingTimeText, "Time");
		this.EnsureArray(goodsSlots, out goodsSlots);
		this.EnsureArray(objectives, out objectives);
		this.EnsureArray(workingEffects, out workingEffects);
	}
}
}
