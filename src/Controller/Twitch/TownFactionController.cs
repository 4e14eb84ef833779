/*
 * Links town-faction chat-game actors to villagers. A free villager, one whose externalName is
 * none, gets the user's name, which is shown on it, and the villager's id is stored on the actor.
 * When the actor is removed, the id is cleared, and so is the villager's name if it is still
 * alive. When a villager is removed, a town-faction actor of the same name is killed in the chat
 * game.
 */
using System.Linq;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.Twitch;
using UniRx;

namespace Rendania.Controller.Twitch
{
    public class TownFactionController : GameMB
    {
        private TwitchFactionModel Faction => MB.Settings.twitchConfig.townFaction;

        void Start()
        {
            TwitchChatGameService.OnActorAdded
                .Where(IsMatchingFaction)
                .Subscribe(OnActorAdded)
                .AddTo(this);

            TwitchChatGameService.OnActorRemoved
                .Where(IsMatchingFaction)
                .Subscribe(OnActorRemoved)
                .AddTo(this);

            VillagersService.OnVillagerRemoved
                .Subscribe(OnVillagerRemoved)
                .AddTo(this);
        }

        void OnActorAdded(ChatGameActorState actor) => SetActorFor(actor, FindFreeVillager());

        void SetActorFor(ChatGameActorState actor, Villager villager)
        {
            if (villager == null)
            {
                Log.Error($"[TW][CHAT] Can't find free villager to represent {actor.user}");
                return;
            }

            // externalName is also the taken marker that FindFreeVillager checks.
            villager.externalName = actor.user;
            villager.view.ShowName(villager.externalName);
            actor.representationId = villager.Id;
        }

        Villager FindFreeVillager()
        {
            // A free villager is picked at random.
            var villagers = VillagersService.Villagers.Values.Where(v => v.externalName.IsNone());
            if (villagers.Count() <= 0)
                return null;

            return villagers.RandomElement();
        }

        void OnActorRemoved(ChatGameActorState actor)
        {
            RemoveActorFrom(actor, FindVillagerControlledBy(actor));
        }

        void RemoveActorFrom(ChatGameActorState actor, Villager villager)
        {
            var representationId = actor.representationId;
            // The id is cleared first, so the actor keeps no old id even when its villager is
            // gone.
            actor.representationId = 0;
            if (villager == null)
            {
                // A missing or dead villager is taken as a death, and there is no name to clear.
                Log.Info($"[TW][CHAT] Can't find villager with id {representationId} controlled by {actor.user}. Assuming death.");
                return;
            }

            if (villager.IsAlive() == false)
                return;

            villager.externalName = null;
            villager.view.ShowName(villager.externalName);
        }

        void OnVillagerRemoved(Villager villager)
        {
            // Only a name that belongs to a town-faction actor leads to a kill.
            if (villager.externalName.IsNotNone() && TwitchChatGameService.IsActorOf(villager.externalName, Faction))
            {
                TwitchChatGameService.KillActor(villager.externalName, Faction);
            }
        }

        Villager FindVillagerControlledBy(ChatGameActorState actor)
        {
            // A dead or unknown id gives null.
            if (VillagersService.IsAlive(actor.representationId) == false)
                return null;

            return VillagersService.GetVillager(actor.representationId);
        }

        bool IsMatchingFaction(ChatGameActorState actor) => actor.faction == Faction;
    }
}
