/*
 * Handles chat messages that equal an effect command of any faction. It finds the faction and
 * effect behind the command and applies that effect for the sender, but only when the sender is an
 * actor of that faction and the game service lets that actor use the effect. The three searches
 * walk factions and effects in the same order and stop at the first match, so faction and effect
 * always come from the same entry.
 */
using Rendania.Model;
using Rendania.Model.Twitch;
using UnityEngine.Assertions;

namespace Rendania.Services.Twitch {
    public class ActorEffectProcessor : ChatProcessor {
        public override bool CanProcess(StreamMSG msg) {
            return IsMatchingAnyEffectCommand(msg);
        }

        protected override void OnExecute(StreamMSG msg) {
            var faction = GetFactionFromCommand(msg);
            var effect = GetEffectFromCommand(msg);
            TwitchChatGameService.ApplyEffect(msg.user, faction, effect);
        }

        protected override bool IsValidForUser(StreamMSG msg) {
            var faction = GetFactionFromCommand(msg);
            // Rejects senders who hold no actor spot in the faction that owns the command.
            if (!TwitchChatGameService.IsActorOf(msg.user, faction)) {
                return false;
            }
            
            if (!TwitchChatGameService.CanActorUse(msg.user, faction, GetEffectFromCommand(msg))) {
                return false;
            }
            
            return true;
        }

        bool IsMatchingAnyEffectCommand(StreamMSG msg) {
            foreach (var faction in GetFactions()) {
                foreach (var effect in faction.effects) {
                    if (IsMatch(msg, effect.command)) {
                        return true;
                    }
                }
            }

            return false;
        }

        TwitchFactionModel GetFactionFromCommand(StreamMSG msg) {
            foreach (var faction in GetFactions()) {
                foreach (var effect in faction.effects) {
                    if (IsMatch(msg, effect.command)) {
                        return faction;
                    }
                }
            }

            // Null when no command matches; a message that passed CanProcess always has a match.
            return null;
        }

        EffectModel GetEffectFromCommand(StreamMSG msg) {
            foreach (var faction in GetFactions()) {
                foreach (var effect in faction.effects) {
                    if (IsMatch(msg, effect.command)) {
                        return effect.effect;
                    }
                }
            }

            return null;
        }
    }
}
