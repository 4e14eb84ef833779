/*
 * Shows the outcome of an assault on a trader. The result arrives on a blackboard stream. Gained
 * goods and stolen effects fill the gains slots, the consequences fill the cost slots, and the
 * villager death count fills a counter. Only the gains slots that end up active are laid out
 * again. Subscriptions are tied to this component with AddTo.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Services;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.Popups;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Trade
{
  public class TraderAssaultResultPopup : Popup
  {
    [SerializeField] Button hideButton;
    [SerializeField] TMPro.TMP_Text villagersKileldCounter;
    [SerializeField] Rendania.View.GridLayout layout;

    [SerializeField] List<GoodSlot> gainedGoodsSlots;
    [SerializeField] List<EffectSlot> gainedRewardsSlots;
    [SerializeField] List<EffectSlot> effectsRewardSlots;

    /// <summary>
    /// Holds the most recent result; each Show overwrites it before filling any slot.
    /// </summary>
    TraderAssaultResult result;

    protected override void Start()
    {
      StartButtons();
      PrepareForEvents();
      base.Start();
    }

    void StartButtons()
    {
      hideButton.OnClickAsObservable()
                .Subscribe(Hide)
                .AddTo(this);
    }

    void PrepareForEvents() => GameMB.GameBlackboardService.TraderAssaultResultPopupRequested
                                     .Subscribe(Show)
                                     .AddTo(this);


    void Show(TraderAssaultResult result)
    {
      this.result = result;

      SetUpGains();
      // Runs after SetUpGains because the layout keeps only the slots whose ActiveSelf is set at
      // this point.
      SetUpGainsLayout();
      SetUpEffects();
      SetUpVillagersKilled();

      AnimateShow();
    }

    void SetUpGains()
    {
      SetUpGoods(gainedGoodsSlots, result.goods);
      SetUpEffects(gainedRewardsSlots, result.stolenEffects, false);
    }

    void SetUpGainsLayout() => layout.Rebuild<ISlot>(GetLayoutSlots());

    /// <summary>
    /// Goods slots come first, then reward slots, and inactive slots are left out.
    /// </summary>
    IEnumerable<ISlot> GetLayoutSlots()
      => gainedGoodsSlots.Cast<ISlot>()
                         .Concat(gainedRewardsSlots.Cast<ISlot>())
                         .Where(s => s.ActiveSelf);

    void SetUpEffects() => SetUpEffects(effectsRewardSlots, result.consequences, false);

    /// <summary>
    /// Written with the current culture's integer formatting.
    /// </summary>
    void SetUpVillagersKilled() => villagersKileldCounter.text = result.villagersKilled.ToString();

    protected override GameObject GetMainParent() => content.gameObject;

    protected override void EditorSetUp()
    {
      EnsureComponent(layout, out layout, "Content/GainsSlots");
      EnsureComponent(hideButton, out hideButton, "Content/CancelButton");
      EnsureComponent(villagersKileldCounter, out villagersKileldCounter,
                      "Content/VillagersKilledSlot/Counter/Text");
      // Goods and reward slot lists are both gathered from the same gains container.
      EnsureArray(gainedGoodsSlots, out gainedGoodsSlots, "Content/GainsSlots");
      EnsureArray(gainedRewardsSlots, out gainedRewardsSlots, "Content/GainsSlots");
      EnsureArray(effectsRewardSlots, out effectsRewardSlots, "Content/CostSlots");

      base.EditorSetUp();
    }
  }
}
