/*
 * Manages the run's seasonal effects. A new game picks the effects and creates one state per
 * effect; after that, each frame charges, activates and deactivates the states by season and
 * hostility. Type-specific work goes to one of three processors, chosen by the state's type. A
 * state charges over chargingTime seconds while its season is current and its minimum hostility is
 * met, activates once fully charged, and deactivates as soon as either condition fails. When the
 * season changes, removals scheduled for that season run, all progress resets, and each processor
 * is told. Season and update subscriptions are made in a loading callback registered with
 * GameServices, not in OnLoading itself.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.Services.SeasonsEffects;
using Rendania.WorldMap.Conditions;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class SeasonEffectsService : GameService, ISeasonEffectsService
    {
        /// <summary>
        /// GetProcessorFor indexes this list by (int)state.type, so each processor's position must
        /// equal the value of the SeasonEffectType it handles.
        /// </summary>
        List<SeasonEffectProcessor> processors = new List<SeasonEffectProcessor> {
            new PerksEffectProcessor(),
            new NonPerksEffectProcessor(),
            new ConditionalEffectProcessor()
        };

        int Hostility => Serviceable.StateService.Hostility.level;
        Dictionary<string, SeasonalEffectState> Effects => Serviceable.StateService.SeasonalEffects.effects;
        SeasonalEffectsGlobalConfig GlobalConfig => Serviceable.Settings.seasonalEffectsGlobalConfig;
        Season Season => Serviceable.CalendarService.Season;

        #region Setup

        protected override IService[] GetDependencies() => new IService[]
        {
            Serviceable.EffectsService
        };

        protected override UniTask OnLoading()
        {
            SetUpSeasonalEffects();
            Serviceable.GameServices.AddLoadingCallback(PrepareForEvents);
            return base.OnLoading();
        }

        void PrepareForEvents()
        {
            Serviceable.CalendarService.OnSeasonChanged.Subscribe(OnSeasonChanged).AddTo(destroyDisposables);
            Serviceable.RXService.EveryUpdate().Subscribe(Update).AddTo(destroyDisposables);
        }

        void SetUpSeasonalEffects()
        {
            // On a loaded save the conditions, states and removal schedule come from saved state
            // and are not rebuilt here.
            if (Serviceable.WasLoaded) return;
            CreateConditions();
            CreateStates();
            CreateToRemoveStates();
        }

        void CreateConditions()
        {
            var conditions = Serviceable.StateService.Conditions;
            conditions.seasonalEffects = CreateSeasonalEffects();
        }

        List<SeasonalEffect> CreateSeasonalEffects()
        {
            var conditions = Serviceable.StateService.Conditions;
            // Chosen in order: explicit positive or negative amounts use the seeded simple
            // generator; a null list is generated from biome difficulty; a non-empty list is
            // filtered by the biome; an empty list yields the simple generator with zero amounts.
            if (conditions.positiveSeasonalEffectsAmount > 0 || conditions.negativeSeasonalEffectsAmount > 0)
                return new SimpleSeasonalEffectsGenerator(
                        Serviceable.Biome,
                        conditions.seed,
                        conditions.positiveSeasonalEffectsAmount,
                        conditions.negativeSeasonalEffectsAmount)
                    .CreateInitialEffects();
            if (conditions.seasonalEffects == null)
                return new SeasonalEffectsGenerator(Serviceable.Biome, Serviceable.BiomeService.Difficulty)
                    .CreateInitialEffects();
            if (conditions.seasonalEffects.Count > 0)
                return new FilterSeasonalEffectsGenerator(Serviceable.Biome)
                    .CreateInitialEffects(conditions.seasonalEffects);
            
            return new SimpleSeasonalEffectsGenerator(Serviceable.Biome, conditions.seed, 0, 0).CreateInitialEffects();
        }

        static void CreateToRemoveStates()
        {
            // One list per season, indexed by (int)season in RemoveScheduledEffects, so season
            // values must fall in 0–2.
            Serviceable.StateService.SeasonalEffects.scheduledToRemove = new List<string>[3];
            for (int i = 0; i < 3; i++)
                Serviceable.StateService.SeasonalEffects.scheduledToRemove[i] = new();
        }

        void CreateStates()
        {
            if (Serviceable.WasLoaded) return;
            // Non-conditional effects get their states before conditional ones; a repeated effect
            // name would make Dictionary.Add throw.
            foreach (var effect in Serviceable.StateService.Conditions.seasonalEffects)
            {
                if (effect.type != SeasonEffectType.Conditional)
                    Effects.Add(effect.name, CreateEffectStateFromSimple(effect.name));
            }
            foreach (var effect in Serviceable.StateService.Conditions.seasonalEffects)
            {
                if (effect.type == SeasonEffectType.Conditional)
                    Effects.Add(effect.name, CreateEffectStateFromConditional(effect.name));
            }
        }
        

        SeasonalEffectState CreateEffectStateFromSimple(string seasonalEffectName)
        {
            var config = Serviceable.Settings.GetSimpleSeasonalEffect(seasonalEffectName);
            return new SeasonalEffectState(
                seasonalEffectName,
                config.season,
                GetMinHostility(config),
                config.IsPositive,
                config.effect.IsPerk ? SeasonEffectType.Perk : SeasonEffectType.Hex);
        }

        SeasonalEffectState CreateEffectStateFromConditional(string seasonalEffectName)
        {
            var config = Serviceable.Settings.GetConditionalSeasonalEffect(seasonalEffectName);
            return new SeasonalEffectState(
                seasonalEffectName,
                config.season,
                GetMinHostility(config),
                config.IsPositive,
                SeasonEffectType.Conditional);
        }

        #endregion

        /// <summary>
        /// Reads the hostility level from HostilityService, while ShouldBeActive reads it from
        /// StateService.Hostility.
        /// </summary>
        public bool IsReached(ConditionalSeasonalEffectModel effect) => Serviceable.HostilityService.Level.Value >= GetMinHostility(effect);
        public bool IsReached(SimpleSeasonalEffectModel effect) => Serviceable.HostilityService.Level.Value >= GetMinHostility(effect);

        void OnSeasonChanged(Season season)
        {
            RemoveScheduledEffects(season);
            foreach(var effect in Effects.Values)
            {
                // Each season starts every effect from zero charge before its processor reacts to
                // the change.
                effect.progress = 0;
                GetProcessorFor(effect).OnSeasonChanged(effect);
            }
        }

        void RemoveScheduledEffects(Season season)
        {
            // Each scheduled name is removed as an effect, then the list is cleared so the same
            // effects are not removed again the next time this season comes round.
            var list = Serviceable.StateService.SeasonalEffects.scheduledToRemove[(int)season];
            foreach (var effect in list)
                Serviceable.Settings.GetEffect(effect).Remove();
            list.Clear();
        }


        /// <summary>
        /// Called on each game update. Send updates to effects.
        /// </summary>
        void Update()
        {
            // Progress is added before the activation check, so an effect that reaches full charge
            // this frame activates in the same frame. Deactivation follows, and only states still
            // active afterwards receive OnUpdate.
            UpdatePerksProgress();
            CheckForEffectsActivation();
            CheckForEffectsDecativation();
            UpdateEffects();
        }

        void UpdateEffects()
        {
            foreach (var effectState in Effects.Values)
            {
                if (effectState.isActive)
                    GetProcessorFor(effectState).OnUpdate(effectState);
            }
        }

        void UpdatePerksProgress()
        {
            foreach (var effectState in Effects.Values)
            {
                if (!IsActive(effectState) && ShouldBeActive(effectState))
                    AddProgress(effectState);
            }
        }

        void AddProgress(SeasonalEffectState effect)
        {
            // A zero charging time means instant activation, which also avoids dividing by zero
            // below.
            if (GlobalConfig.chargingTime == 0)
            {
                effect.progress = 1;
                return;
            }
            // With chargingTime 10 and a 0.02 s frame, progress rises by 0.002 per frame and
            // reaches 1 after 10 seconds of scaled game time; the clamp keeps it from passing 1.
            effect.progress += Time.deltaTime / GlobalConfig.chargingTime;
            effect.progress = Mathf.Clamp01(effect.progress);
        }

        bool IsActive(SeasonalEffectState state) => state.isActive;
        bool IsCharged(SeasonalEffectState state) => state.progress >= 1;

        /// <summary>
        /// Needs the matching season and hostility at least the adjusted minimum; for example, base
        /// 3 with a −1 change for positive effects requires hostility 2 or more.
        /// </summary>
        bool ShouldBeActive(SeasonalEffectState state) =>
            Season == state.season && !(Hostility < GetMinHostility(state.minHostility, state.isPositive));

        void CheckForEffectsActivation()
        {
            foreach (var effectState in Effects.Values)
            {
                // Progress is not reset when an effect deactivates here; only a season change
                // clears it.
                if (!IsActive(effectState) 
                    && ShouldBeActive(effectState) 
                    && IsCharged(effectState))
                        Activate(effectState);
            }
        }

        void CheckForEffectsDecativation()
        {
            foreach (var effectState in Effects.Values)
            {
                if (IsActive(effectState) && !ShouldBeActive(effectState))
                    Deactivate(effectState);
            }
        }

        void Activate(SeasonalEffectState state)
        {
            state.isActive = true;
            GetProcessorFor(state).OnActivation(state);
        }

        void Deactivate(SeasonalEffectState state)
        {
            state.isActive = false;
            GetProcessorFor(state).OnDeactivation(state);
        }

        SeasonEffectProcessor GetProcessorFor(SeasonalEffectState state) => 
            processors[(int)state.type];

        #region Serialization

        public float GetActivationProgress(string seasonalEffectName) => Effects[seasonalEffectName].progress;

        public bool IsCharging(string seasonalEffectName)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(Effects.ContainsKey(seasonalEffectName), $"No seasonal effect state exist for {seasonalEffectName}");
            // Same condition under which UpdatePerksProgress adds charge: not yet active, but
            // season and hostility allow it.
            return !Effects[seasonalEffectName].isActive && ShouldBeActive(Effects[seasonalEffectName]);
        }

        public int GetMinHostility(ISeasonalEffectModel effect) => GetMinHostility(effect.HostilityLevel, effect.IsPositive);

        public int GetMinHostility(int baseLevel, bool isPositive)
        {
            // The state's global change for positive or negative effects is added to the base
            // level and floored at 0; base 1 with a −3 change gives 0, so any hostility qualifies.
            return Mathf.Max(0, baseLevel +
                (isPositive
                    ? Serviceable.StateService.Effects.positiveSeasonalEffectsMinHostilityChange
                    : Serviceable.StateService.Effects.negativeSeasonalEffectsMinHostilityChange));
        }

        #endregion
    }
}
