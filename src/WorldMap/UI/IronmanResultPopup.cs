/*
 * Shows the end-of-run popup for ironman mode when the world blackboard requests it with a won or
 * lost flag. Show stores that flag first, and every set-up step reads it. The steps fill in the
 * sprite, header, description, unlocked capital upgrades and a stat list from the meta and world
 * state, then play a sound and animate the popup in. The popup's only exit is its button: Back is
 * refused, and the button saves both states before loading the menu.
 */
using Rendania.Buildings;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Controller;
using Rendania.Model;
using Rendania.Model.Meta;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Services.World;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.Popups;
using Rendania.WorldMap.UI;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI {

  public class IronmanResultPopup : Popup, IWorldObject, IObject, IBackable {

    [SerializeField] Button button = default;
    [SerializeField] TMP_Text header = default;
    [SerializeField] TMP_Text desc = default;
    [SerializeField] Image sprite = default;
    [SerializeField] List<LabelValueSlot> statSlots = default;
    [SerializeField] List<CapitalUpgradePreviewSlot> unlocksSlots = default;

    [Header("Manual Refs")]
    [SerializeField] Sprite winSprite = default;
    [SerializeField] Sprite lostSprite = default;

    /// <summary>
    /// Won (true) or lost (false) flag from the last request. It is only assigned in Show, so it
    /// must be set before any SetUp step runs.
    /// </summary>
    bool result;

    protected override void Start() {
      base.Start();
      StarButtons();
      PrepareForEvents();
    }

    void StarButtons() {
      button.AddCallback(LoadMenu);
    }

    void PrepareForEvents() {
      this.GetWorldBlackboardService()
        .OnIronmanResultPopupRequested
        .Subscribe(Show)
        .AddTo(this);
    }

    /// <summary>
    /// The flag is stored before the set-up calls because each of them reads the field rather than
    /// a parameter.
    /// </summary>
    void Show(bool result) {
      this.result = result;
      // Registered on every show. It is unregistered either in Hide or in LoadMenu.
      RegisterBack();
      SetUpSprite();
      SetUpHeader();
      SetUpDesc();
      SetUpUnlocks();
      SetUpStats();
      PlayResultSound();
      AnimateShow();
    }

    void SetUpSprite() {
      sprite.sprite = result ? winSprite : lostSprite;
    }

    void SetUpDesc() {
      desc.text = result
        ? GetText("WorldUI_IronmanResult_Desc_Won")
        : GetText(GetFailedDescKey()) + " " + GetText("WorldUI_IronmanResult_Desc_Lost_Sufix");
    }

    /// <summary>
    /// The checks run in priority order. A tried seal wins even if games were lost, a lost game
    /// comes next, and running out of years is the fallback when neither applies.
    /// </summary>
    string GetFailedDescKey() {
      if (MB.WorldStateService.Cycle.sealTried.IsNotNone())
        return "WorldUI_IronmanResult_Desc_Lost_Seal";
      if (MB.MetaStateService.Stats.gamesLost > 0)
        return "WorldUI_IronmanResult_Desc_Lost_FailedRun";
      return "WorldUI_IronmanResult_Desc_Lost_Years";
    }

    void SetUpHeader() {
      header.text = GetText(result ? "WorldUI_IronmanResult_Header_Won" : "WorldUI_IronmanResult_Header_Lost");
    }

    void SetUpUnlocks() {
      var index = 0;
      // The slot index rises with each unlocked upgrade, and slots from that count onward go to
      // HideRest. With three unlocks, slots 0–2 are filled and the rest are passed on from index
      // 3.
      foreach (var u in MB.MetaStateService.Capital.unlockedUpgrades)
        this.GetOrCreate(unlocksSlots, index++).SetUp(MB.Settings.GetCapitalUpgrade(u));
      this.HideRest(unlocksSlots, index);
    }

    /// <summary>
    /// The stat rows have a fixed order: five general rows at indices 0–4, then one row per meta
    /// currency. HideRest gets the final count, so slots from the previous show are passed on for
    /// hiding.
    /// </summary>
    void SetUpStats() {
      var index = 0;
      CreateStatSlot(index++, GetText("WorldUI_CycleEnd_Stats_GamesWon"),
        MB.MetaStateService.Stats.gamesWon.ToString()
      );
      CreateStatSlot(index++, GetText("WorldUI_CycleEnd_Stats_TotalSealFragments"),
        MB.WorldStateService.Cycle.totalSealFragments.ToString()
      );
      CreateStatSlot(index++, GetText("WorldUI_CycleEnd_Stats_NegativeModifiers"),
        MB.WorldStateService.Cycle.finishedModifiers.Count.ToString()
      );
      CreateStatSlot(index++, GetText("WorldUI_IronmanResult_Stats_AverageDifficulty"), GetAverageDifficulty());
      CreateStatSlot(index++, GetText("WorldUI_IronmanResult_Stats_AverageYears"), GetAverageYears().ToString());
      foreach (var mc in MB.Settings.metaCurrencies)
        CreateStatSlot(index++,
          mc.DisplayName,
          MB.MetaEconomyService.GetCycleAmount(mc).ToString()
        );
      this.HideRest(statSlots, index);
    }

    /// <summary>
    /// Difficulties are averaged by their index and not by their name, and the average is mapped
    /// back to a difficulty. Indices 1, 2, 2 sum to 5, and 5/3 ≈ 1.67 rounds to 2, which gives the
    /// difficulty with index 2. If no difficulty has that index, N/A is shown.
    /// </summary>
    string GetAverageDifficulty() {
      // An empty history would divide by zero below, so it returns N/A first.
      if (MB.MetaStateService.GamesHistory.records.Count == 0)
        return GetText(Texts.NA);

      var recordsCount = MB.MetaStateService.GamesHistory.records.Count;
      var sum = MB.MetaStateService.GamesHistory.records.Sum(g => MB.Settings.GetDifficulty(g.difficulty).index);
      // Mathf.RoundToInt rounds halves to the even integer, so an average of 2.5 gives 2 and 3.5
      // gives 4.
      var avg = Mathf.RoundToInt((float)sum / recordsCount);
      var diff = MB.Settings.difficulties.FirstOrDefault(d => d.index == avg);
      if (diff != null)
        return diff.GetRawDisplayName();

      return GetText(Texts.NA);
    }

    string GetAverageYears() {
      if (MB.MetaStateService.GamesHistory.records.Count == 0)
        return GetText(Texts.NA);

      var recordsCount = MB.MetaStateService.GamesHistory.records.Count;
      // Years 10 and 15 sum to 25, and 25/2 = 12.5 rounds to even, giving "12".
      var sum = MB.MetaStateService.GamesHistory.records.Sum(g => g.years);
      return Mathf.RoundToInt((float)sum / recordsCount).ToString();
    }

    void CreateStatSlot(int index, string label, string value) {
      this.GetOrCreate(statSlots, index).SetUp(label, value);
    }

    void RegisterBack() {
      MB.BackableService.Register(this);
    }

    void UnregisterBack() {
      MB.BackableService.Unregister(this);
    }

    /// <summary>
    /// Back does not close the popup; it only plays the failed-click sound, so the result can only
    /// be left through the button.
    /// </summary>
    public void Back() {
      PlayFailedClickSound();
    }

    public override void Hide() {
      UnregisterBack();
      base.Hide();
    }

    void PlayResultSound() {
      MB.SoundsManager.PlaySoundEffect(result ? MB.Sounds.IronmanWon : MB.Sounds.IronmanLost);
    }

    void LoadMenu() {
      // The button is disabled before saving so that repeated clicks can't save or load twice.
      // Both states are saved before the menu load begins.
      UnregisterBack();
      button.interactable = false;
      MB.MetaStateService.SaveState();
      MB.WorldStateService.SaveState();
      MB.Controller.LoadMenu().Forget();
    }


    protected override GameObject GetMainParent() => content.gameObject;

    protected override void EditorSetUp() {
      base.EditorSetUp();
      this.EnsureComponent(header, out header, "Content/Header");
      this.EnsureComponent(desc, out desc, "Content/Desc");
      this.EnsureComponent(sprite, out sprite, "Content/Ilustration");
      this.EnsureComponent(button, out button, "Content/Button");
      this.EnsureArray(statSlots, out statSlots);
      this.EnsureArray(unlocksSlots, out unlocksSlots);
    }

  }

}
