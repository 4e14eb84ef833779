/*
 * Runs one tooltip bubble that follows an anchor and types one or more texts in turn. Show stores
 * the trigger and anchor, fades in if hidden and starts TypeAllTexts; each new run cancels the
 * previous one through a linked token source. Between texts it waits until hasMoreText is cleared
 * by the button or by the continue input polled in Update. After the last text, the button either
 * hides the bubble or only raises the closed event. A change of input device can retype the
 * current texts.
 */
using System;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.View;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Tutorial.Views
{
  public class TutorialTooltip : MB, ITooltip
  {
    [Header( "Show Anim" )]
    [SerializeField]
    Ease showEase = Ease.OutQuart;
    [SerializeField]
    float showDuration = .33f;
    [Header( "Hide Anim" )]
    [SerializeField]
    Ease hideEase = Ease.OutQuart;
    [SerializeField]
    float hideDuration = .33f;
    [Header( "Typing Anim" )]
    [SerializeField]
    float initialDelay = 1f;

    [SerializeField]
    TextTyper textTyper;
    [SerializeField]
    Button button;
    [SerializeField]
    CanvasGroup canvasGroup;

    RectTransform anchor;
    bool isShown;
    bool hasMoreText;
    TutorialTextTrigger trigger;
    CancellationTokenSource typingCts;

    void Start()
    {
      button.AddCallback( OnButtonClicked );
      // Skipping the value current at subscribe time means only later device switches cause a
      // retype.
      InputService.IsGamepad
        .SkipLatestValueOnSubscribe()
        .Subscribe( _ => OnDeviceChanged() )
        .AddTo( this );
    }

    public void Show( RectTransform anchor, TutorialTextTrigger trigger )
    {
      this.trigger = trigger;
      this.anchor = anchor;

      // The typing delay applies only when the bubble was hidden; a visible bubble starts typing
      // new text at once.
      var delay = isShown ? 0f : initialDelay;
      UpdatePosition();
      AnimateShow();
      HideButton();
      TypeAllTexts( GetTexts(), delay ).Forget();
    }

    void UpdatePosition() => transform.position = anchor.position;

    void AnimateShow()
    {
      if ( isShown )
        return;
      isShown = true;

      canvasGroup.alpha = trigger.showAnim ? 0 : 1;
      if ( trigger.showAnim )
        canvasGroup.DOFade( 1f, showDuration ).SetEase( showEase );
      SetActive( true );
    }

    public void AnimateHide()
    {
      if ( !isShown )
        return;
      HideButton();
      isShown = false;

      // Without a hide anim the bubble is disabled at once; otherwise the fade's completion
      // disables it.
      if ( !trigger.hideAnim )
      {
        SetActive( false );
        return;
      }
      canvasGroup.DOFade( 0f, hideDuration )
        .SetEase( hideEase )
        .OnComplete( TryToDisable );
    }

    /// <summary>
    /// Hides at once, with no fade and no finished event.
    /// </summary>
    public void ForceHide()
    {
      isShown = false;
      SetActive( false );
    }

    CancellationToken RestartTyping()
    {
      // Cancels any typing or input wait in progress and clears hasMoreText, so a superseded run
      // stops. The new source is linked to the destroy token, so typing also stops when the object
      // is destroyed.
      typingCts?.Cancel();
      typingCts?.Dispose();
      hasMoreText = false;
      typingCts = CancellationTokenSource.CreateLinkedTokenSource( GetDestroyToken() );
      return typingCts.Token;
    }

    async UniTask TypeAllTexts( string[] texts, float firstDelay )
    {
      var token = RestartTyping();
      // With skipAnimation, only the first text is set, at once; any further texts are not shown.
      if ( trigger.skipAnimation )
      {
        textTyper.SetRegularText( texts.First() );
        if ( trigger.buttonEnabled )
          ShowButton();
        return;
      }

      foreach ( var text in texts )
      {
        HideButton();
        // Only the first text gets firstDelay; with three texts and a delay of 1, the typer waits
        // 1s before the first and 0s before the second and third.
        await textTyper.TypeText( text,
          text == texts.First() ? firstDelay : 0f,
          token
        );
        // Ends this run if a newer TypeAllTexts or destruction cancelled it during typing.
        token.ThrowIfCancellationRequested();
        if ( text != texts.Last() )
          await WaitForInput();
      }

      if ( trigger.buttonEnabled )
        ShowButton();
    }

    async UniTask WaitForInput()
    {
      ShowButton();
      hasMoreText = true;
      await Tasks.WaitUntil( () => !hasMoreText, typingCts.Token );
    }

    void HideButton() => button.SetActive( false );
    void ShowButton() => button.SetActive( true );

    void TryToDisable()
    {
      // Runs when the fade-out completes; a Show during the fade sets isShown back to true, and
      // the bubble must then stay active.
      if ( !isShown )
        SetActive( false );
    }

    void OnButtonClicked()
    {
      // A click first advances to the next pending text. Otherwise it hides the bubble and reports
      // closed, or, when hideOnClick is false, keeps the bubble visible, hides the button and only
      // reports closed.
      if ( hasMoreText )
        Continue();
      else if ( trigger.hideOnClick )
        Hide();
      else
      {
        HideButton();
        DisptachFinishedEvent();
      }
    }

    void Continue() => hasMoreText = false;

    void Hide()
    {
      AnimateHide();
      DisptachFinishedEvent();
    }

    static void DisptachFinishedEvent()
      => BlackboardService.TutorialTooltipClosed.OnNext( Unit.Default );

    void Update()
    {
      // Nothing runs until the first Show sets anchor; after that the bubble tracks the anchor
      // every frame.
      if ( anchor == null )
        return;
      UpdateInput();
      UpdatePosition();
    }

    void UpdateInput()
    {
      // The continue input counts only while the button is visible, and it goes through the same
      // onClick as a click.
      if ( !button.IsActive() )
        return;
      if ( !InputService.WasTriggered( InputConfig.ContinueTutorial, true ) )
        return;
      button.onClick.Invoke();
    }

    /// <summary>
    /// A dynamic text source takes precedence and yields a single text; otherwise each key in
    /// textsKeys is converted through GetText.
    /// </summary>
    string[] GetTexts() => trigger.dynamicTextSource != null
      ? new[] { trigger.dynamicTextSource.GetDynamicText() }
      : Array.ConvertAll( trigger.textsKeys, t => GetText( t ) );

    void OnDeviceChanged()
    {
      // Ignored before the first Show and for triggers without inputDeviceHotUpdate; otherwise the
      // texts are rebuilt and retyped with no delay.
      if ( trigger == null || !trigger.inputDeviceHotUpdate )
        return;
      TypeAllTexts( GetTexts(), 0f ).Forget();
    }

    void EditorSetUp()
    {
      this.EnsureComponent( canvasGroup, out canvasGroup );
      this.EnsureComponent( button, out button, "Content/Button" );
      this.EnsureComponent( textTyper, out textTyper, "Content/Text" );
    }
  }
}
