/*
 * Plays a cart's feedback. On death it fires the Die trigger and plays an optional 3D sound at the
 * cart's position. When picked, it plays the next pick sound, but only while the cart is alive.
 */
using Rendania.Model.Sound;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Characters.Carts {
  public class CartView : ActorView {
    [SerializeField] private SoundRef pickSound;

    public void ShowDying( bool showDying, SoundModel sound ) {
      if ( showDying )
        SetTrigger( "Die" );

      if ( sound != null )
        MB.SoundsManager.Play3DSoundEffect( sound, Position );
    }

    public void ShowPicked( bool isAlive ) {
      if ( !isAlive )
        return;

      MB.SoundsManager.PlaySoundEffect( pickSound.GetNext() );
    }
  }
}
