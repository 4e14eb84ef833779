/*
 * Queues reward packs as they are granted and shows them together in one popup. Goods and effects
 * from every queued pack fill the slots, while the header and description come from the first
 * queued pack. The queue is emptied once the popup has been filled.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model.Configs;
using Rendania.Model.Effects.Events;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using GrowthPackEvent = Rendania.Model.Effects.Events.RewardsPack;

namespace Rendania.View.HUD.Rewards {

public class RewardsPackPopup : Popups.Popup {

    [SerializeField] Button hideButton;
    [SerializeField] TMP_Text header;
    [SerializeField] TMP_Text desc;
    [SerializeField] TMP_Text rewardsHeader;
    [SerializeField] List<GoodSlot> goodsSlots;
    [SerializeField] List<EffectSlot> effectsSlots;

    List<GrowthPackEvent> toDisplay = new List<GrowthPackEvent>();
    bool isQueued;

    protected override void Start() {
        StartButtons();
        PrepareForEvents();
        base.Start();
    }

    void StartButtons() {
        hideButton.OnClickAsObservable().Subscribe(Hide).AddTo(this);
    }

    void PrepareForEvents() {
        GameMB.GameBlackboardService.OnRewardsPackGranted.Subscribe(AddToQueue).AddTo(this);
        // Show runs one frame after each grant, so packs granted in the same frame are all queued
        // first and appear in one popup. Packs granted while the popup is shown stay queued,
        // because Show returns early, until a later grant triggers Show after it has been hidden.
        GameMB.GameBlackboardService.OnRewardsPackGranted.DelayFrame(1).Subscribe(_ => Show()).AddTo(this);
    }

    void AddToQueue(GrowthPackEvent pack) {
        toDisplay.Add(pack);
    }

    public void Show() {
        if (IsShown()) {
            return;
        }

        SetUpSlots();
        // The header and description come from the earliest queued pack. The other packs only add
        // goods and effects.
        SetUpTexts(toDisplay.First());
        ClearQueue();
        AnimateShow();
    }

    void ClearQueue() {
        toDisplay.Clear();
    }

    void SetUpSlots() {
        // Merges goods and effects across all queued packs before the queue is cleared.
        var goods = toDisplay.SelectMany(p => p.goods);
        SetUpGoods(goodsSlots, goods);

        var effects = toDisplay.SelectMany(p => p.effects);
        SetUpEffects(effectsSlots, effects);
    }

    void SetUpTexts(GrowthPackEvent pack) {
        header.SetText(pack.popupHeader);
        desc.SetText(pack.popupDesc);
        rewardsHeader.SetText(pack.popupRewardsHeader);
    }
    
    protected override GameObject GetMainParent() {
        return content.gameObject;
    }

    protected override void EditorSetUp() {
        EnsureComponent(hideButton, out hideButton, "Content/CancelButton");
        EnsureComponent(header, out header, "Content/Header");
        EnsureComponent(desc, out desc, "Content/Desc");
        EnsureComponent(rewardsHeader, out rewardsHeader, "Content/RewardsHeader");
        EnsureArray(goodsSlots, out goodsSlots);
        EnsureArray(effectsSlots, out effectsSlots);
        base.EditorSetUp();
    }

}

}
