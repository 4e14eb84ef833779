/*
 * A wiki slot for one effect. Its name, icon, lock state and unlock level come from the effect and
 * the meta conditions service, and a click hands the slot to the callback from SetUp.
 */
using System;
using Rendania.Model;
using UnityEngine;

namespace Rendania.View.UI.Wiki
{
    public class WikiEffectSlot : WikiSlot
    {
        public EffectModel Effect => effect;
        
        private EffectModel effect;
        private Action<WikiEffectSlot> callback;
        
        // --

        public void SetUp(EffectModel effect, Action<WikiEffectSlot> callback)
        {
            // Stored first, since SetUpText and SetUpSlot read it through IsUnlocked,
            // GetUnlockLevel and GetIcon.
            this.effect = effect;
            this.callback = callback;
            
            SetActive(true);            
            SetUpText(effect.DisplayName);
            SetUpSlot();
			SetAsLast();
        }

        protected override Sprite GetIcon() => effect.GetIcon();

        protected override bool IsUnlocked() => MetaConditionsService.IsUnlocked(effect);
        
        protected override void OnClick() => callback(this);
        
        protected override int GetUnlockLevel() => MetaConditionsService.GetUnlockLevel(effect);
    }
}
