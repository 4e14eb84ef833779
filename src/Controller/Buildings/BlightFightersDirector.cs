/*
 * On each cyst activation, plays a two-step voice cue from one blight fighter acting as commander.
 * The hold sound plays after timeToHoldSound, and the fire sound plays at transitionDuration after
 * activation. The commander is cached and searched for again among the state's blight fighters
 * whenever the cached one stops qualifying; if none qualifies, the sound is skipped.
 */
using Cysharp.Threading.Tasks;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.Configs;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Buildings
{
    public class BlightFightersDirector : GameMB
    {
        /// <summary>
        /// Cached commander, checked again on every use by GetCommander before it is returned.
        /// </summary>
        private Villager commander;
        
        private BlightConfig Config => MB.Settings.blightConfig;

        private void Start()
        {
            CallWhenGameReady(SetUp);
        }

        private void SetUp()
        {
            PrepareForEvents();
        }

        private void PrepareForEvents()
        {
            BlightService.OnCystsActivation.Subscribe(OnCystsActivation).AddTo(this);
        }

        private void OnCystsActivation()
        {
            DirectFight().Forget();
        }

        private async UniTask DirectFight()
        {
            await Tasks.DelaySec(Config.timeToHoldSound, GetDestroyToken(), false);
            PlayHoldSound(GetCommander());

            // Subtracting the first delay places the fire sound at transitionDuration after
            // activation. For example, with transitionDuration 3 and timeToHoldSound 1, the hold
            // sound plays at 1s and the fire sound at 3s.
            await Tasks.DelaySec(Config.transitionDuration - Config.timeToHoldSound, GetDestroyToken(), false);
            // The commander is looked up again because the one used for the hold sound may no
            // longer qualify after the second wait.
            PlayFireSound(GetCommander());
        }

        private void PlayHoldSound(Villager villager)
        {
            if (villager == null) return;

            MB.SoundsManager.PlaySoundEffect(villager.sounds.fighterHoldSound?.GetNext());
        }

        private void PlayFireSound(Villager villager)
        {
            if (villager == null) return;

            MB.SoundsManager.PlaySoundEffect(villager.sounds.fighterFireSound?.GetNext());
        }

        private Villager GetCommander()
        {
            if (IsValidCommander(commander))
            {
                return commander;
            }

            // Scans the fighters in blightFighters order, and the first valid one becomes the
            // cached commander.
            foreach (var villagerState in StateService.Actors.blightFighters)
            {
                var villager = VillagersService.GetVillager(villagerState.villagerId);

                if (IsValidCommander(villager))
                {
                    commander = villager;
                    return commander;
                }
            }

            return null;
        }

        /// <summary>
        /// A commander must be alive, have the blight fighter profession, and be waiting at a cyst
        /// or fighting.
        /// </summary>
        private bool IsValidCommander(Villager villager)
        {
            // The Waiting comparison relies on enum order, so any phase declared at or after
            // Waiting counts as fighting.
            return villager != null
                   && villager.IsAlive()
                   && villager.professionModel.Logic == ProfessionLogic.BlightFighter
                   && villager.GetRole<BlightFighter>().Fighting >= BlightFighter.FightingPhase.Waiting;
        }
    }
}
