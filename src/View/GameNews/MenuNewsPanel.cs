/*
 * Shows the main-menu news list and an updates button. Start hooks up the button at once but
 * defers SetUpNews until the controller is ready. If the news config is disabled, the whole panel
 * hides and nothing else runs. Each entry that passes the build filter gets the next slot by
 * index, slots past the last used index are hidden, and the scroll is moved to the top two frames
 * later.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model.Configs;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.GameNews
{
  public class MenuNewsPanel : MB
  {
    [SerializeField] ScrollRect scroll;
    [SerializeField] Button updatesButton;
    [SerializeField] List<MenuNewsSlot> slots;
    [SerializeField] LayoutGroup[] layouts;

    NewsConfig Config => MB.Settings.newsConfig;

    void Start ()
    {
      StartButtons();
      CallWhenControllerReady(SetUpNews);
    }

    void StartButtons ()
    {
      updatesButton.AddCallback(ShowUpdatesPopup);
    }

    void SetUpNews ()
    {
      if (!Config.enabled)
      {
        SetActive(false);
        return;
      }

      SetUpUpdatesButton();
      SetUpSlots();
      ResetScroll().Forget();
    }

    void SetUpUpdatesButton ()
    {
      updatesButton.SetActive(!MB.Build.isDemo);
    }

    void SetUpSlots ()
    {
      int usedSlots = 0;

      foreach (var news in MB.Settings.marketingNews)
      {
        if (!ShouldShow(news))
          continue;

        var slot = this.GetOrCreate(slots, usedSlots++);
        slot.SetUp(news);
      }

      this.HideRest(slots, usedSlots);
    }

    void Update ()
    {
      // Every listed layout is marked for rebuild on each frame, so size changes in the slot texts
      // keep reaching the layout.
      foreach (var layout in layouts)
        LayoutRebuilder.MarkLayoutForRebuild(layout.GetRectTransform());
    }

    async UniTaskVoid ResetScroll ()
    {
      // Waiting two frames lets the freshly set slots lay out first, and the wait is tied to the
      // panel's destroy token.
      await Tasks.DelayFrame(2, GetDestroyToken());
      scroll.verticalNormalizedPosition = 1;
    }

    void ShowUpdatesPopup ()
    {
      MB.BlackboardService.UpdatesPopupRequested.OnNext();
    }

    bool ShouldShow (MarketingNews news)
    {
      // An entry flagged both hideInDemo and onlyInDemo fails one of these checks in either build,
      // so it never shows.
      if (MB.Build.isDemo && news.hideInDemo)
        return false;
      if (!MB.Build.isDemo && news.onlyInDemo)
        return false;
      return true;
    }

    void EditorSetUp ()
    {
      this.EnsureComponent(scroll, out scroll);
      this.EnsureComponent(updatesButton, out updatesButton, "UpdatesButton");
      this.EnsureArray(slots, out slots);
      this.EnsureArray(layouts, out layouts);
    }
  }
}
