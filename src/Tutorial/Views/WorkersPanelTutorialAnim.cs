/*
 * Draws attention to a workers panel during the first tutorial while no villager has the
 * profession of the referenced model. On enable it records the time and, one frame later,
 * schedules a first blink and a sound. Update then blinks again each time blinkInterval seconds of
 * unscaled time pass since the last blink. Outside the first tutorial, the component disables
 * itself.
 */
using Cysharp.Threading.Tasks;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;
using Rendania.Model;
using Rendania.Model.Sound;

namespace Rendania.Tutorial.Views
{
  public class WorkersPanelTutorialAnim : GameMB
  {
    [Header( "Anim" )]
    [SerializeField]
    float blinkInitialDelay = 1f;
    [SerializeField]
    float blinkInterval = 2f;
    [SerializeField]
    UIBlink blink;

    [Header( "Sound" )]
    [SerializeField]
    SoundRef sound;
    [SerializeField]
    float soundDelay;

    [Header( "Manual Refs" )]
    [SerializeField]
    ProfessionModel model;

    float lastBlinkTime;

    void OnEnable()
    {
      if ( !TutorialService.IsFirstTutorial( Biome ) )
      {
        enabled = false;
        return;
      }

      // With the defaults, the timer blinks at 1s and resets lastBlinkTime, so Update's next blink
      // comes at about 3s; unscaled time keeps blinks going when timeScale is 0.
      lastBlinkTime = Time.unscaledTime;
      CheckForAnim();
    }

    void CheckForAnim()
    {
      if ( !ShouldShowAnim() )
        return;
      ShowAsync().Forget();
    }

    bool ShouldShowAnim() => VillagersService.GetProfessionCount( model.Name ) == 0;

    void Update()
    {
      if ( !ShouldBlink() )
        return;
      Blink();
    }

    void Blink()
    {
      lastBlinkTime = Time.unscaledTime;
      blink.Blink();
    }

    bool ShouldBlink() => ShouldShowAnim()
      && Time.unscaledTime > lastBlinkTime + blinkInterval;

    async UniTask ShowAsync()
    {
      // Waits one frame and stops if the component was disabled meanwhile, so no timers start for
      // an inactive panel.
      await Tasks.Yield( GetDestroyToken() );
      if ( !isActiveAndEnabled )
        return;
      RXService.Timer( blinkInitialDelay )
        .Subscribe( _ => Blink() )
        .AddTo( this );
      RXService.Timer( soundDelay )
        .Subscribe( _ => PlaySound() )
        .AddTo( this );
    }

    void PlaySound()
    {
      if ( sound == null )
        return;
      SoundsManager.PlaySoundEffect( sound.GetNext() );
    }
  }
}
