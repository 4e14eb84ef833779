/*
 * Applies an effect at most once as a background effect, recording its name in the saved state
 * list so that later calls with the same name do nothing.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.Model.Effects;

namespace Rendania.Services
{
    public class BackgroundEffectsService : GameService, IBackgroundEffectsService
    {
        private List<string> BackgroundsEffects => Serviceable.StateService.Effects.backgroundEffects;

        public void Apply(EffectModel effect)
        {
            if (BackgroundsEffects.Contains(effect.Name)) return;

            BackgroundsEffects.Add(effect.Name);
            effect.Apply(EffectContextType.None);
        }
    }
}
