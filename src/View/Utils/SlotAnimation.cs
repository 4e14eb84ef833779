using DG.Tweening;
using Rendania.Model.Sound;
using UnityEngine;

namespace Rendania.View.Utils
{
    /// <summary>
    /// Scales a slot in from zero, staggered by its index, and plays the set sound as its scale
    /// starts. With the defaults the slot at index 2 starts at 0.3 + 2 * 0.3 = 0.9 s.
    /// </summary>
    public class SlotAnimation : MB
    {
        [Header("Anim")]
        [SerializeField] float initialDelay = .3f;
        [SerializeField] float delay = .3f;
        [SerializeField] float showSpeed = 1f;
        [SerializeField] Ease easing = Ease.OutBack;

        SoundRef sound;
        Tween showTween;

        public void SetSound(SoundRef sound)
        {
            this.sound = sound;
        }

        public void AnimateShow(int index)
        {
            // A show during a running one starts over, so two tweens never fight over the scale.
            showTween?.Kill();
            transform.localScale = Vector3.zero;
            showTween = transform
                .DOScale(1f, 1f / showSpeed)
                .SetDelay(initialDelay + index * delay)
                .SetEase(easing)
                .OnStart(PlaySound);
        }

        void PlaySound()
        {
            if (sound != null)
                SoundsManager.PlaySoundEffect(sound.GetNext());
        }
    }
}
