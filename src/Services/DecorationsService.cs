/*
 * Applies and removes decoration model effects as decorations register and unregister. Models with
 * stackEffects apply their effects once per decoration. Other models apply them only for a
 * decoration with no other entry of that model in the decorations state, and the carrying
 * decoration is remembered by model name. Removal then takes the effects off that remembered
 * holder, so they are removed under the same building id they were applied with.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model.Effects;

namespace Rendania.Services {
    public class DecorationsService : GameService, IDecorationsService {

        List<DecorationState> State => Serviceable.StateService.Buildings.decorations;

        /// <summary>
        /// Maps a model name to the decoration whose id the model's non-stacking effects were
        /// applied under.
        /// </summary>
        readonly Dictionary<string, Decoration> nonStackingHolders = new Dictionary<string, Decoration>();

        public void Register(Decoration decoration) {
            if (HasNoEffects(decoration)) {
                return;
            }

            // A non-stacking model applies its effects only when no other decoration of that model
            // is in state.
            if (!CanStack(decoration) && !IsUnique(decoration)) {
                return;
            }

            ApplyEffects(decoration);
            if (!CanStack(decoration)) {
                nonStackingHolders[decoration.model.Name] = decoration;
            }
        }

        /// <summary>
        /// Uses the same checks as Register; non-stacking effects are removed from the decoration they were applied to.
        /// </summary>
        public void Unregister(Decoration decoration) {
            if (HasNoEffects(decoration)) {
                return;
            }

            if (!CanStack(decoration) && !IsUnique(decoration)) {
                return;
            }

            if (!CanStack(decoration) && nonStackingHolders.TryGetValue(decoration.model.Name, out var holder)) {
                nonStackingHolders.Remove(decoration.model.Name);
                RemoveEffects(holder);
                return;
            }

            RemoveEffects(decoration);
        }

        void ApplyEffects(Decoration decoration) {
            foreach (var effect in decoration.model.activeEffects) {
                effect.Apply(EffectContextType.Building, decoration.Id);
            }
        }

        void RemoveEffects(Decoration decoration) {
            foreach (var effect in decoration.model.activeEffects) {
                effect.Remove(EffectContextType.Building, decoration.Id);
            }
        }

        bool HasNoEffects(Decoration decoration) {
            return decoration.model.activeEffects.Length == 0;
        }

        bool IsUnique(Decoration decoration) {
            // Compares the decorations state by model name and skips the entry with this
            // decoration's own id.
            return !State.Any(d => d.id != decoration.Id && d.model == decoration.model.Name);
        }

        bool CanStack(Decoration decoration) {
            return decoration.model.stackEffects;
        }

    }
}
