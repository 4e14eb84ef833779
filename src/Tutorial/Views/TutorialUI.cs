/*
 * Shows, hides or fades in a UI element according to the tutorial phase. Once the game is ready,
 * an active tutorial makes it follow every phase change. A tutorial that exists but is not active
 * gets only a one-time check of the current phase, which hides the element if that phase is in
 * neither list. Visibility runs through a CanvasGroup's alpha and blocksRaycasts, and the group is
 * added when missing.
 */
using System.Linq;
using DG.Tweening;
using Rendania.Tutorial.Model;
using UniRx;
using UnityEngine;

namespace Rendania.Tutorial.Views
{
  public class TutorialUI : GameMB
  {
    [Header( "Activation" )]
    [SerializeField]
    TutorialPhase[] animateShowOn;
    [SerializeField]
    TutorialPhase[] playSoundOn;
    [SerializeField]
    TutorialPhase[] showOn;

    [Header( "Anim" )]
    [SerializeField]
    float animDelay = 1f;
    [SerializeField]
    float animDuration = 1f;
    [SerializeField]
    Ease animEase = Ease.InOutSine;

    CanvasGroup canvasGroup;

    protected virtual void Start() => CallWhenGameReady( SetUp );

    protected void SetUp()
    {
      // With no tutorial at all, nothing is set up and the element stays as authored.
      if ( IsTutorialActive() )
        PrepareForActiveTutorial();
      else if ( IsAnyTutorial() )
        SetUpStaticState();
    }

    void SetUpStaticState()
    {
      canvasGroup = GetCanvasGroup();
      if ( !showOn.Contains( TutorialService.Phase.Value ) && !animateShowOn.Contains( TutorialService.Phase.Value ) )
        Hide();
    }

    void PrepareForActiveTutorial()
    {
      canvasGroup = GetCanvasGroup();
      TutorialService.Phase
        .Subscribe( UpdateState )
        .AddTo( this );
    }

    void UpdateState( TutorialPhase value )
    {
      // animateShowOn is checked before showOn, so a phase in both lists fades in rather than
      // appearing at once.
      if ( animateShowOn.Contains( value ) )
        AnimateShow( ShouldPlaySound( value ) );
      else if ( showOn.Contains( value ) )
        Show();
      else
        Hide();
    }

    bool ShouldPlaySound( TutorialPhase value ) => playSoundOn.Contains( value );

    void Show()
    {
      canvasGroup.alpha = 1;
      canvasGroup.blocksRaycasts = true;
    }

    void Hide()
    {
      // Kills any running fade so that it cannot bring the element back after hiding.
      canvasGroup.DOKill();
      canvasGroup.alpha = 0;
      canvasGroup.blocksRaycasts = false;
    }

    void AnimateShow( bool playSound )
    {
      canvasGroup.DOFade( 1f, animDuration )
        .SetDelay( animDelay )
        .SetEase( animEase );
      if ( playSound )
        RXService.Timer( animDelay + animDuration / 2f )
          .Subscribe( _ => PlaySound() )
          .AddTo( this );
      // Raycasts are blocked right away, so the element takes input during the delay even while
      // still transparent.
      canvasGroup.blocksRaycasts = true;
    }

    void PlaySound() => SoundsManager.PlaySoundEffect( Sounds.TutorialUIShow );

    bool IsTutorialActive() => TutorialService.IsActive();

    CanvasGroup GetCanvasGroup()
    {
      var cg = GetComponent<CanvasGroup>();
      return cg == null ? gameObject.AddComponent<CanvasGroup>() : cg;
    }
  }
}
