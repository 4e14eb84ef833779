/*
 * Button whose clicks are gated by its own CanInteract flag. An allowed click plays the click
 * sound and emits OnClick, and a refused one plays the failed-click sound and emits OnFailedClick.
 * Each sound can be overridden by a SoundRef; otherwise the default from the sounds set is used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using Rendania.Model.Sound;

namespace Rendania.View.UI
{
    public class ButtonAdv : Button, IObject
    {
        public Subject<Unit> OnClick { get; } = new Subject<Unit>();
        public Subject<Unit> OnFailedClick { get; } = new Subject<Unit>();

        [SerializeField] SoundRef overrideClickSound;
        [SerializeField] SoundRef overrideFailedClickSound;
        /// <summary>
        /// Defaults to false, so a new button refuses clicks until CanInteract is set. It is
        /// separate from Selectable.interactable.
        /// </summary>
        bool canInteract;
        
        public bool CanInteract
        {
            get => canInteract;
            set => canInteract = value;
        }

        
        
        public override void OnPointerClick(PointerEventData eventData)
        {
            // base.OnPointerClick is not called, so pointer clicks never raise the inherited
            // onClick event; listeners must use OnClick.
            if(canInteract)
                OnInteracted();
            else
                OnInteractionFailed();
        }

        void OnInteracted()
        {
            PlayClickSound();
            OnClick?.OnNext(Unit.Default);
        }

        void OnInteractionFailed()
        {
            PlayClickFailedSound();
            OnFailedClick?.OnNext(Unit.Default);
        }
        
        void PlayClickSound()
        {
            // An assigned override replaces the default ButtonClick sound.
            if(overrideClickSound != null)
            {
                this.GetSoundsManager().PlaySoundEffect(overrideClickSound.GetNext());
                return;
            }
            
            this.GetSoundsManager().PlaySoundEffect(this.GetSounds().ButtonClick);
        }

        void PlayClickFailedSound()
        {
            // An assigned override replaces the default FailedClick sound.
            if(overrideFailedClickSound != null)
            {
                this.GetSoundsManager().PlaySoundEffect(overrideFailedClickSound.GetNext());
                return;
            }
            
            this.GetSoundsManager().PlaySoundEffect(this.GetSounds().FailedClick);
        }
    }
}
