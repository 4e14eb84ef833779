/*
 * Tracks which races are in the current game, which ones the player has seen, and which race
 * panels are enabled. On loading it resolves race names from saved conditions into RaceModel
 * objects and builds lookup sets. It then listens for new villagers and reveals each race the
 * first time one of its villagers appears. Revealed names live in the saved state list, and
 * ReaveledRaces mirrors them as models. OnNewVillager updates both and then raises OnRaceRevealed.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.State;
using UnityEngine;
using UniRx;

namespace Rendania.Services
{
    public class RacesService : GameService, IRacesService
    {
        private Dictionary<ModelTag, RaceModel> racesTagsMap;
        private HashSet<string> racesLookup;
        private HashSet<string> missingRacesLookup;

        public Subject<RaceModel> OnRaceRevealed { get; } = new Subject<RaceModel>();

        public RaceModel[] Races { get; private set; }
        public List<RaceModel> ReaveledRaces { get; private set; }

        private List<string> RevealedRacesNames => Serviceable.StateService.Conditions.revealedRaces;
        private List<string> PanelEnabledForRaces => Serviceable.StateService.Prefs.panelEnabledForRaces;

        protected override IService[] GetDependencies() => new IService[] {Serviceable.StateService};

        protected override UniTask OnLoading()
        {
            // Order matters: SetUpInitialPanelState iterates Races, which CacheRaces fills.
            CacheRaces();
            PrepareForVillagers();
            SetUpInitialPanelState();
            return base.OnLoading();
        }

        private void CacheRaces()
        {
            Races =
                Serviceable.StateService.Conditions.races
                    .Select(r => Serviceable.Settings.GetRace(r))
                    .ToArray();

            ReaveledRaces =
                Serviceable.StateService.Conditions.revealedRaces
                    .Select(r => Serviceable.Settings.GetRace(r))
                    .ToList();

            racesLookup = new HashSet<string>(Races.Select(r => r.Name));
            // Depends on racesLookup, built just above, because HasRace reads it; a race in the
            // settings but not in this game counts as missing.
            missingRacesLookup = new HashSet<string>(Serviceable.Settings.Races.Where(r => !HasRace(r))
                .Select(r => r.Name));

            // Covers every race in the settings, not only the ones present; ToDictionary throws if
            // two races share a tag.
            racesTagsMap = Serviceable.Settings.Races.ToDictionary(r => r.tag, r => r);
        }

        private void SetUpInitialPanelState()
        {
            // Only a fresh game with the race panel preference on gets every present race's panel
            // enabled; loaded games keep their saved panel state.
            if (Serviceable.WasLoaded || !Serviceable.ClientPrefsService.RacePanelShownByDefault.Value)
                return;

            foreach (var race in Races)
            {
                PanelEnabledForRaces.Add(race.Name);
            }
        }

        private void PrepareForVillagers()
        {
            Serviceable.VillagersService.OnNewVillager.Subscribe(OnNewVillager)
                .AddTo(destroyDisposables);
        }

        public RaceModel GetRandom() => ArrayShuffler.RandomElement(Races);

        public bool HasRace(RaceModel model) => HasRace(model.Name);

        public bool HasRace(string race) => racesLookup.Contains(race);

        public bool IsMissing(RaceModel model) => IsMissing(model.Name);

        public bool IsMissing(string race) => missingRacesLookup.Contains(race);

        public bool IsRevealed(RaceModel model) => IsRevealed(model.Name);

        public bool IsRevealed(ModelTag tag)
        {
            // Tags that belong to no race are treated as revealed.
            if (!IsRaceTag(tag))
                return true;

            return IsRevealed(racesTagsMap[tag]);
        }

        public bool IsRevealed(string race) => Serviceable.StateService.Conditions.revealedRaces.Contains(race);

        private void OnNewVillager(Characters.Villagers.Villager villager)
        {
            // A later villager of an already revealed race changes nothing and raises no event.
            if (RevealedRacesNames.Contains(villager.Race))
                return;

            RevealedRacesNames.Add(villager.Race);
            ReaveledRaces.Add(villager.raceModel);
            OnRaceRevealed.OnNext(villager.raceModel);
        }

        public Sprite GetIconFor(WorkplaceModel workplace)
        {
            // A workplace open to exactly one race shows that race's icon; two or more races, or
            // none, fall back to the default icon.
            if (workplace.allowedRaces.Length == 1)
                return workplace.allowedRaces[0].roundIcon;
            else
                return Serviceable.Prefabs.defaultWorkplaceIcon;
        }

        public List<string> GetRevealedRaces() => Serviceable.StateService.Conditions.revealedRaces;

        private bool IsRaceTag(ModelTag tag) => racesTagsMap.ContainsKey(tag);

        public bool IsPanelEnabledFor(RaceModel race) => PanelEnabledForRaces.Contains(race.Name);

        public void SetPanelEnabled(RaceModel race)
        {
            // The guard keeps a race name from being added twice.
            if (IsPanelEnabledFor(race))
                return;

            PanelEnabledForRaces.Add(race.Name);
        }

        public void SetPanelDisabled(RaceModel race) => PanelEnabledForRaces.Remove(race.Name);
    }
}
