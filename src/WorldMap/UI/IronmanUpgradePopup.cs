/*
 * Shows the ironman capital-upgrade panel, with the current pick options, the fixed core upgrades
 * and the upgrades already unlocked. It opens and buys only while ironman mode is on and the popup
 * is active. A purchase goes through IronmanService.Pick, and then the whole panel is rebuilt from
 * the service's new state. Once the maximum number of picks is reached, the pick options are
 * hidden and the max content is shown. Hiding the panel announces its closing on the world
 * blackboard.
 */
using Rendania.Buildings;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Rendania.Controller;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Services.World;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.Popups;
using Rendania.WorldMap.UI;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI {

  public class IronmanUpgradePopup : Popup, IWorldObject, IObject {

    [SerializeField] Button closeButton = default;
    [SerializeField] TMPro.TMP_Text picksHeader = default;
    [SerializeField] GameObject maxContent = default;
    [SerializeField] List<IronmanUpgradeSlot> pickSlots = default;
    [SerializeField] List<IronmanUpgradeSlot> coreSlots = default;
    [SerializeField] List<CapitalUpgradePreviewSlot> unlockedSlots = default;

    [Header("Settings")]
    [SerializeField] Color coreUpgradesFrameColor = default;

    protected override void Start() {
      base.Start();
      StartButtons();
      PrepareForEvents();
    }

    void StartButtons() {
      closeButton
        .OnClickAsObservable()
        .Subscribe(Hide)
        .AddTo(this);
    }

    void PrepareForEvents() {
      // Both streams are gated by WhenActive(this) and by ironman mode, so requests outside
      // ironman mode are left to other handlers.
      this.GetWorldBlackboardService()
        .CapitalUpgradeRequested
        .WhenActive(this)
        .Where(_ => MB.IronmanService.IsIronmanMode)
        .Subscribe(BuyUpgrade)
        .AddTo(this);
      this.GetWorldBlackboardService()
        .CapitalUpgradePanelRequested
        .WhenActive(this)
        .Where(_ => MB.IronmanService.IsIronmanMode)
        .Subscribe(Show)
        .AddTo(this);
    }

    /// <summary>
    /// Rebuild is always told to animate the pick slots. The parameter only affects the popup's own
    /// show animation.
    /// </summary>
    public void Show(bool playShowAnim) {
      Rebuild(true);
      AnimateShow(playShowAnim);
    }

    /// <summary>
    /// The pick slots are built first, and the header and max content read HasReachedMaxPicks, so
    /// all of them show the same pick state.
    /// </summary>
    void Rebuild(bool animate) {
      SetUpPickSlots(animate);
      SetUpCoreSlots();
      SetUpPicksContent();
      SetUpPickedSlots();
      SetUpPickHeader();
    }

    void SetUpPickedSlots() {
      var index = 0;
      foreach (var u in MB.MetaStateService.Capital.unlockedUpgrades)
        this.GetOrCreate(unlockedSlots, index++).SetUp(MB.Settings.GetCapitalUpgrade(u));
      this.HideRest(unlockedSlots, index);
    }

    void SetUpPickSlots(bool animate) {
      // At the maximum there is no current pick to list, so every pick slot goes to HideRest from
      // index 0.
      if (HasReachedMaxPicks()) {
        this.HideRest(pickSlots, 0);
        return;
      }
      var index = 0;
      // GetOrCreate receives index before the SetUp argument index++ runs, so slot i gets stagger
      // index i for its animation.
      foreach (var upgrade in MB.IronmanService.GetCurrentPick().options)
        this.GetOrCreate(pickSlots, index)
          .SetUp(
            MB.Settings.GetCapitalUpgrade(upgrade.model),
            MB.IronmanService.FindTierFor(MB.Settings.GetCapitalUpgrade(upgrade.model)).color,
            index++,
            animate
          );
      this.HideRest(pickSlots, index);
    }

    void SetUpCoreSlots() {
      var index = 0;
      foreach (var upgrade in MB.Settings.ironmanConfig.coreUpgrades)
        this.GetOrCreate(coreSlots, index)
          .SetUp(upgrade, coreUpgradesFrameColor, index++, false);
      this.HideRest(coreSlots, index);
    }

    void SetUpPicksContent() {
      maxContent.SetActive(HasReachedMaxPicks());
    }

    void SetUpPickHeader() {
      // The number shown is the pick being made: with 2 completed picks out of 5, the values
      // passed are 3 and 5. At the maximum, with 5 completed, they are 5 and 5.
      picksHeader.text = GetText("WorldUI_IronmanUpgradePopup_PickHeader",
        MB.IronmanService.GetCompletedPicks() + (HasReachedMaxPicks() ? 0 : 1),
        MB.Settings.ironmanConfig.picks.Length
      );
    }

    void BuyUpgrade(CapitalUpgradeModel model) {
      MB.IronmanService.Pick(model);
      // After a core upgrade is bought, the pick slots are rebuilt without animation; after any
      // other upgrade they animate in again.
      Rebuild(!MB.IronmanService.IsCore(model));
    }


    protected override GameObject GetMainParent() => content.gameObject;

    public override void Hide() {
      // The closed event is sent after base.Hide, so listeners see the panel already hidden.
      base.Hide();

      this.GetWorldBlackboardService()
        .CapitalUpgradePanelClosed
        .OnNext(Unit.Default);
    }

    public bool HasReachedMaxPicks() => MB.IronmanService.HasReachedMaxPicks();

    protected override void EditorSetUp() {
      base.EditorSetUp();
      this.EnsureComponent(closeButton, out closeButton, "Content/CloseButton");
      this.EnsureComponent(picksHeader, out picksHeader, "Content/Pick/Frame/Header");
      EnsureComponent(maxContent, out maxContent, "Content/Pick/MaxText");
      this.EnsureArray(pickSlots, out pickSlots, "Content/Pick");
      this.EnsureArray(coreSlots, out coreSlots, "Content/Core");
      this.EnsureArray(unlockedSlots, out unlockedSlots);
    }

  }

}
