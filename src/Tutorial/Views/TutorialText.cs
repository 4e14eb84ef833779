/*
 * Shows tutorial tooltips when the tutorial reaches given phases. Once the game is ready, SetUp
 * either deactivates the object when no tutorial applies or subscribes to the phase stream. On
 * each phase change, every trigger whose showOn matches starts a delayed Show, which passes the
 * trigger to the shared TutorialTooltip anchored at this object's RectTransform.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Tutorial.Model;
using Rendania.View;
using UniRx;
using UnityEngine;

namespace Rendania.Tutorial.Views
{
  public class TutorialText : GameMB
  {
    [Header("Activation")]
    [SerializeField]
    TutorialTextTrigger[] triggers;

    protected virtual void Start() => CallWhenGameReady( SetUp );

    protected void SetUp()
    {
      if ( !IsAnyTutorial() )
      {
        SetActive( false );
        return;
      }

      TutorialService.Phase
        .Subscribe( UpdateState )
        .AddTo( this );
    }

    void UpdateState( TutorialPhase phase )
    {
      // Several triggers can match one phase; each runs its own Show, so the one whose delay ends
      // last sets the tooltip's final content.
      foreach ( var trigger in triggers )
        if ( trigger.showOn == phase )
          Show( trigger ).Forget();
    }

    async UniTaskVoid Show( TutorialTextTrigger trigger )
    {
      // The delay is tied to the destroy token, so a pending Show is abandoned with the object.
      await Tasks.DelaySec( trigger.showDelay, GetDestroyToken() );

      TooltipsService.Get<TutorialTooltip>()
        .Show( RectTransform, trigger );
      if ( trigger.playSound )
        SoundsManager.PlaySoundEffect( Sounds.TutorialTextShow );
    }
  }

  [Serializable]
  public class TutorialTextTrigger
  {
    [LocalizationString]
    public string[] textsKeys;
    public DynamicText dynamicTextSource;
    public bool playSound = true;
    public bool buttonEnabled = true;
    public bool hideOnClick = true;
    public bool showAnim = true;
    public bool hideAnim = true;
    public float showDelay;
    public bool skipAnimation;
    public bool inputDeviceHotUpdate;
    public TutorialPhase showOn;
  }
}
