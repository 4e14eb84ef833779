/*
 * Shows an updates popup that pages through entries from UpdatesContentConfig, opening on the last
 * entry of the sorted list. It opens by itself after the meta controller is ready unless a check
 * in SetUp skips it. It also opens with no delay whenever BlackboardService.UpdatesPopupRequested
 * fires, and that path bypasses the checks. Showing any entry records every version in
 * MetaStateService.Marketing.updatesSeen, which HasSeenLastVersion later reads. The `current`
 * reference drives paging, button states and the URL the more button opens.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model.Configs;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.Demo
{
  public class UpdatesPopup : Popup
  {
    [SerializeField] Button closeButton;
    [SerializeField] Button moreButton;
    [SerializeField] Button nextButton;
    [SerializeField] Button prevButton;
    [SerializeField] Image image;
    [SerializeField] GameObject imageParent;
    [SerializeField] TMP_Text nameText;
    [SerializeField] TMP_Text descText;
    
    [Header("Settings")]
    [SerializeField] float delay = 1f;
    [SerializeField] float descDefaultMargin = 500;
    [SerializeField] float descWideMargin = 90;
    [Header("Manual Refs")]
    [SerializeField] UpdatesContentConfig config;

    /// <summary>
    /// Entry on screen, compared by reference against `updates` to find its index and the list
    /// ends.
    /// </summary>
    UpdateContent current;
    UpdateContent[] updates;

    protected override void Start()
    {
      base.Start();
      StartButtons();
      PrepareForEvents();
      CallWhenMetaControllerReady(SetUp);
    }

    void PrepareForEvents()
    {
      BlackboardService.UpdatesPopupRequested
        .Subscribe(_ => Show(0).Forget())
        .AddTo(this);
    }

    void StartButtons()
    {
      closeButton.AddCallback(Hide);
      nextButton.AddCallback(ShowNext);
      prevButton.AddCallback(ShowPrev);
      moreButton.AddCallback(OpenURL);
    }

    void SetUp()
    {
      if (Build.isDemo)
        return;
      if (IsExcludedByPlatform())
        return;
      if (HasSeenLastVersion())
        return;
      if (IsDemoConversion())
        return;
      Show(delay).Forget();
    }

    /// <summary>
    /// Fills the view before the delay so the content is in place when AnimateShow runs.
    /// </summary>
    private async UniTask Show(float delay)
    {
      SetUpUpdates();
      ShowUpdate(updates.Last());

      await Tasks.DelaySec(delay, GetDestroyToken());

      AnimateShow();
    }

    private void SetUpUpdates()
    {
      updates = GetSortedUpdates();
    }

    /// <summary>
    /// Until the main tutorial is finished, entries are ordered by ascending ftuePriority; after
    /// that the config order is kept, so the entry shown first can differ between the two states.
    /// </summary>
    UpdateContent[] GetSortedUpdates()
    {
      if (TutorialService.IsMainFinished())
        return config.updates;
      return config.updates
        .OrderBy(b => b.ftuePriority)
        .ToArray();
    }

    void ShowNext()
    {
      // Stays in range only because UpdateButtons disables next on the last entry and prev on the
      // first.
      ShowUpdate(updates[GetCurrentIndex() + 1]);
    }

    void ShowPrev()
    {
      ShowUpdate(updates[GetCurrentIndex() - 1]);
    }

    private void ShowUpdate(UpdateContent update)
    {
      // Showing the same entry again returns early, so the image, texts, seen marks and buttons
      // are not refreshed.
      if (update == current)
        return;

      current = update;

      SetUpImage(update);
      SetUpTexts(update);
      SetUpSize(update);
      MarkAsSeen();
      UpdateButtons();
    }

    void SetUpTexts(UpdateContent update)
    {
      nameText.SetText(update.displayName);
      descText.SetText(update.description);
    }

    void SetUpImage(UpdateContent update)
    {
      image.sprite = update.image;
      imageParent.SetActive(update.image != null);
    }

    private void SetUpSize(UpdateContent update)
    {
      // With an image, the description keeps the default left margin (500 by default); without one
      // it uses the narrower 90 and spreads into the freed space.
      descText.rectTransform.SetLeft(update.image != null ? descDefaultMargin : descWideMargin);
    }

    void MarkAsSeen()
    {
      // Marks every version in `updates` as seen, not only the entry on screen.
      foreach (var update in updates)
      {
        if (!MetaStateService.Marketing.updatesSeen.Contains(update.version))
          MetaStateService.Marketing.updatesSeen.Add(update.version);
      }
    }

    void UpdateButtons()
    {
      prevButton.interactable = current != updates.First();
      nextButton.interactable = current != updates.Last();
      // More is enabled only when the entry has a URL for the current platform.
      moreButton.interactable = current.GetUrl(Build.platform).IsNotNone();
    }

    int GetCurrentIndex()
    {
      return Array.IndexOf(updates, current);
    }

    bool IsExcludedByPlatform()
    {
      return Controller.Build.platform == BuildPlatform.Microsoft;
    }

    bool HasSeenLastVersion()
    {
      return MetaStateService.Marketing.updatesSeen.Contains(config.updates.Last().version);
    }

    private bool IsDemoConversion()
    {
      return !MetaStateService.Account.fullVersion && !Build.isDemo;
    }

    private void OpenURL()
    {
      Application.OpenURL(current.GetUrl(Build.platform));
    }

    protected override GameObject GetMainParent()
    {
      return content.gameObject;
    }

    protected override void EditorSetUp()
    {
      base.EditorSetUp();

      this.EnsureComponent(closeButton, out closeButton, "Content/Close");
      this.EnsureComponent(moreButton, out moreButton, "Content/MoreButton");

      this.EnsureComponent(nextButton, out nextButton, "Content/Current/NextButton");
      this.EnsureComponent(prevButton, out prevButton, "Content/Current/PrevButton");
      this.EnsureComponent(nameText, out nameText, "Content/Current/Name");
      this.EnsureComponent(descText, out descText, "Content/Current/Desc");
      this.EnsureComponent(image, out image, "Content/Current/Image/Mask/Image");
      EnsureComponent(imageParent, out imageParent, "Content/Current/Image");
    }
  }
}
