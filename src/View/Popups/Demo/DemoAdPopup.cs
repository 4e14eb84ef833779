/*
 * Shows a demo-only popup listing extra features. The first controller-ready setup after launch,
 * or after a language change, is skipped. Later setups fill the feature list, wait `delay` seconds
 * and animate the popup in. Start subscribes to language changes, wires the close button to Hide
 * and defers SetUp until the controller is ready.
 */
using System;
using Cysharp.Threading.Tasks;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.Demo
{
  public class DemoAdPopup : Popup
  {
    /// <summary>
    /// Static, so every instance shares it: while false, the next SetUp only sets it and does not
    /// show the popup.
    /// </summary>
    static bool skippedMenu = false;

    [SerializeField] Button closeButton;
    [SerializeField] TMP_Text extraFeatuersText;
    [SerializeField] DemoAdText[] texts;
    [SerializeField] float delay = 1;
    
    protected override void Start()
    {
      base.Start();
      PrepareForEvents();
      StartButtons();
      CallWhenControllerReady(SetUp);
    }

    void PrepareForEvents()
    {
      // SkipLatestValueOnSubscribe drops the language emitted at subscribe time, so only a real
      // change clears the flag.
      ClientPrefsService.Language
        .SkipLatestValueOnSubscribe()
        .Subscribe(_ => skippedMenu = false)
        .AddTo(this);
    }

    void StartButtons()
    {
      closeButton.AddCallback(Hide);
    }
    
    void SetUp()
    {
      if (!Build.isDemo)
        return;

      if (!skippedMenu)
      {
        skippedMenu = true;
        return;
      }

      Show()
        .Forget();
    }

    async UniTask Show()
    {
      SetUpExtraText();
      await Tasks.DelaySec(delay, GetDestroyToken());

      AnimateShow();
    }

    void SetUpExtraText()
    {
      var builder = new System.Text.StringBuilder();
      foreach (DemoAdText text in texts)
      {
        // Each entry becomes one line, e.g. "• <text> (<more>)" when moreSufix is set.
        builder.Append("• " + GetTextFrom(text));
        if (text.moreSufix)
          builder.Append(" (" + GetText("Demo_EndScreen_Feature_ListMore") + ")");
        builder.AppendLine();
      }

      extraFeatuersText.text = builder.ToString();
    }

    string GetTextFrom(DemoAdText text)
    {
      if (!text.hasIntArg)
        return GetText(text.key);
      else
        return GetText(text.key, text.intArg);
    }

    protected override GameObject GetMainParent()
    {
      return content.gameObject;
    }

    protected override void EditorSetUp()
    {
      base.EditorSetUp();

      this.EnsureComponent(closeButton, out closeButton, "Content/Close");
      this.EnsureComponent(extraFeatuersText, out extraFeatuersText, "Content/Right/ExtraFeatuers");
    }

    [Serializable]
    public class DemoAdText
    {
      public string key;
      public bool moreSufix = false;
      public bool hasIntArg = false;
      public int intArg = 0;
    }
  }
}
