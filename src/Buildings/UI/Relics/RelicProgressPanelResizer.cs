/*
 * Lays out the progress panel for a relic. It picks the panel height from which sections exist and
 * places up to two active sections side by side using left and right offsets. It also toggles the
 * goods, effects, orders and progress bar sections. GetActivePanels fills a reused list in the
 * order goods, order, effects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Buildings.UI.Relics {
public class RelicProgressPanelResizer : GameMB {

	[Header("Positions"), SerializeField]
	float longOffset = 220f;

	[SerializeField]
	float shortOffset = 10f;

	[Header("Height"), SerializeField]
	float bothHeight = 210f;

	[SerializeField]
	float withoutBarHeight = 180f;

	[SerializeField]
	float barSoloHeight = 180f;

	[SerializeField]
	RectTransform rect;

	[SerializeField]
	RectTransform goodsRect;

	[SerializeField]
	RectTransform effectsRect;

	[SerializeField]
	RectTransform ordersRect;

	[SerializeField]
	RectTransform progressBar;

	readonly List<RectTransform> panelsCache = new List<RectTransform>(3);

	Relic relic;
	RelicState State => relic.state;
	RelicModel Model => relic.model;
	
	public void SetUp(Relic relic)
	{
		this.relic = relic;
		
		SetUpHeight();
		SetUpOffsets();
		SetUpElements();
	}

	void SetUpElements()
	{
		goodsRect.SetActive(relic.IsRequiringGoods());
		effectsRect.SetActive(relic.HasWorkingEffects());
		ordersRect.SetActive(Model.hasOrder);
		progressBar.SetActive(relic.HasWorkingTime());
	}

	void SetUpHeight() => rect.SetHeight(GetHeight());

	/// <summary>
	/// One active section spans the panel with shortOffset on both sides. With two, the first takes
	/// the left part (right offset longOffset) and the second the right part (left offset
	/// longOffset). A third section keeps its current offsets. The `more` flag reads the cache
	/// after GetActivePanels has filled it.
	/// </summary>
	void SetUpOffsets()
	{
		List<RectTransform> rects = GetActivePanels();
		bool more = panelsCache.Count > 1;
		
		if (rects.Count == 0) {
			return;
		}
		
		rects[0].SetLeft(shortOffset);
		rects[0].SetRight(more ? longOffset : shortOffset);

		if (rects.Count == 1) {
			return;
		}
		
		rects[1].SetLeft(longOffset);
		rects[1].SetRight(shortOffset);
	}

	List<RectTransform> GetActivePanels()
	{
		panelsCache.Clear();
		if (relic.IsRequiringGoods()) {
			panelsCache.Add(goodsRect);
		}

		if (Model.hasOrder) {
			panelsCache.Add(ordersRect);
		}
		
		if (relic.HasWorkingEffects()) {
			panelsCache.Add(effectsRect);
		}

		return panelsCache;
	}

	/// <summary>
	/// No goods, order or effects gives barSoloHeight. Otherwise, no working time gives
	/// withoutBarHeight, and anything else gives bothHeight (210 with the defaults).
	/// </summary>
	float GetHeight()
	{
		if (!Model.hasOrder && !relic.HasWorkingEffects() && !relic.IsRequiringGoods()) {
			return barSoloHeight;
		}
		
		if (!relic.HasWorkingTime()) {
			return withoutBarHeight;
		}

		return bothHeight;
	}

	void EditorSetUp()
	{
		this.EnsureComponent(rect, out rect);
		this.EnsureComponent(goodsRect, out goodsRect, "Slots");
		this.EnsureComponent(effectsRect, out effectsRect, "Effects");
		this.EnsureComponent(ordersRect, out ordersRect, "Order");
		this.EnsureComponent(progressBar, out progressBar, "ProgressBar");
	}
}
}
