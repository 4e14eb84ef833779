/*
 * Mutable state for one chat participant: their faction, active effect, timestamps and spot
 * cooldown.
 */
namespace Rendania.Model.Twitch
{
    public class ChatGameActorState
    {
        public string user;
        public long addedTime;
        public long lastAction;
        public int representationId;
        public TwitchFactionModel faction;
        public EffectModel activeEffect;
        public float spotCooldownUntil;
    }
}
