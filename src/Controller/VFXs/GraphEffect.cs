/*
 * Plays by activating its object and playing its optional sound.
 */
using UnityEngine;

namespace Rendania.Controller.VFXs
{
    public class GraphEffect : VFX
    {
        public override void Play()
        {
            SetActive(true);
            PlaySound();
        }
    }
}
