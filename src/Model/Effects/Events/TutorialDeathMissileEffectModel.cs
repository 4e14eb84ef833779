/*
 * Narrows the death-missile target pick by refusing villagers of the configured profession or
 * race, on top of the base rules. Matching either one is enough for a villager to be skipped.
 */
using Rendania.Characters;
using Rendania.Characters.Villagers;
using UnityEngine;

namespace Rendania.Model.Effects.Events
{
    [CreateAssetMenu(menuName = "Rendania/Effects/Tutorial Death Missile")]
    public class TutorialDeathMissileEffectModel : VillagersDeathMissileEffectModel
    {
        [Header("Tutorial")]
        [SerializeField] private ProfessionModel avoidProfession;
        [SerializeField] private RaceModel avoidRace;

        protected override bool CanBePicked(Villager villager) =>
            base.CanBePicked(villager) &&
            villager.professionModel != avoidProfession &&
            villager.raceModel != avoidRace;
    }
}
