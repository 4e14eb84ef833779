/*
 * Keeps the hostility point total and level, restores them from saved state and writes every later
 * change back to it. It also keeps the seasonal effects unlocked at the current level. Loading
 * caches the sources, builds the effect lists, restores the values, and only then creates the
 * HostilityMonitor, which reports point deltas to ChangePoints. ChangePoints repeatedly moves the
 * level up or down: going up carries the surplus over, and going down borrows the previous level's
 * threshold. All source operations are forwarded to the monitor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine.Assertions;
using UnityEngine;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.Buildings;

namespace Rendania.Services
{
	public class HostilityService : GameService, IHostilityService
	{
		private HostilityMonitor monitor;
		public List<SimpleSeasonalEffectModel> CurrentSimpleEffects { get; } = new List<SimpleSeasonalEffectModel>();
		public List<ConditionalSeasonalEffectModel> CurrentConditionalEffects { get; } = new List<ConditionalSeasonalEffectModel>();
		public List<SimpleSeasonalEffectModel> AllSimpleEffects { get; private set; }
		public List<ConditionalSeasonalEffectModel> AllConditionalEffects { get; private set; }
		public ReactiveProperty<int> Points { get; } = new ReactiveProperty<int>();
		public ReactiveProperty<int> Level { get; } = new ReactiveProperty<int>();
		public Subject<int> OnLevelUp { get; } = new Subject<int>();
		public Subject<int> OnLevelDown { get; } = new Subject<int>();
		private HostilityDifficulty Difficulty => BiomeService.Hostility;
		private BiomeHostilityConfig Config => Biome.hostility;
		private HostilityState State => StateService.Hostility;

		protected override IService[] GetDependencies()
		{
			// Declared as a dependency because effect filtering queries SeasonEffectsService for
			// minimum hostility.
			return new IService[] { SeasonEffectsService };
		}

		protected override UniTask OnLoading()
		{
			CacheSources();
			CacheAllEffects();
			RestoreRate();
			SetUpMonitor();
			PrepareForEvents();
			return base.OnLoading();
		}

		private void PrepareForEvents()
		{
			EffectsService.OnSeasonalEffectsMinHostilityChanged
				.Subscribe(_ => RecalculateEffectsFor(Level.Value))
				.AddTo(destroyDisposables);
		}

		private void CacheSources()
		{
			// A loaded save keeps its sources. Only a fresh state is built from config, leaving
			// out the two effect sources, which the monitor adds on first use.
			if(State.sources != null)
			{
				return;
			}
			State.sources = Config.sources
				.Where(IsNotEffectSource)
				.ToDictionary(s => s.source, s => new HostilitySourceState(), default(HostilitySourceComparer));
		}

		private bool IsNotEffectSource(BiomeHostilityConfig.HostilitySourceConfig source)
		{
			return source.source != HostilitySource.EffectsPositive && source.source != HostilitySource.EffectsNegative;
		}

		private void SetUpMonitor()
		{
			monitor = new HostilityMonitor(destroyDisposables);
			monitor.SetUp();
		}

		private void CacheAllEffects()
		{
			// Both lists are sorted by hostility level, then by name, so the current-effect lists
			// keep that order.
			AllSimpleEffects = StateService.SeasonalEffects.effects.Values
				.Where(state => state.type != SeasonEffectType.Conditional)
				.Select(state => Settings.GetSimpleSeasonalEffect(state.model))
				.OrderBy(e => e.hostilityLevel)
				.ThenBy(e => e.Name)
				.ToList();

			AllConditionalEffects = StateService.SeasonalEffects.effects.Values
				.Where(state => state.type == SeasonEffectType.Conditional)
				.Select(state => Settings.GetConditionalSeasonalEffect(state.model))
				.OrderBy(e => e.hostilityLevel)
				.ThenBy(e => e.Name)
				.ToList();
		}

		private void RestoreRate()
		{
			// The saved values are assigned before the write-back subscriptions exist. When a
			// subscription fires on attach, it writes back the same values.
			Level.Value = State.level;
			Points.Value = State.points;

			Level.Subscribe(level => State.level = level).AddTo(destroyDisposables);
			Points.Subscribe(points => State.points = points).AddTo(destroyDisposables);
			RecalculateEffectsFor(Level.Value);
		}

		public bool IsMaxLevel()
		{
			// Reads State.level, which the Level subscription keeps equal to Level.Value.
			return State.level >= Difficulty.levels.Length - 1;
		}

		public bool IsFirstLevel()
		{
			return Level.Value == 0;
		}

		public int GetPointsForNextLevel()
		{
			return Difficulty.levels[State.level].pointsToLeave;
		}

		public int GetPointsLeftToNextLevel()
		{
			if (IsMaxLevel())
			{
				// At the top level no threshold exists, so int.MaxValue stands in as "never".
				return int.MaxValue;
			}

			return GetPointsForNextLevel() - Points.Value;
		}

		public int GetPointsForPrevLevel()
		{
			if (DebugModes.Assertions)
			{
				Assert.IsFalse(IsFirstLevel(), "Can't go below first level!");
			}

			// Reads the threshold of the level below. LevelDown calls this before decrementing, so
			// it gets the threshold the points are borrowed from.
			return Difficulty.levels[State.level - 1].pointsToLeave;
		}

		public void AddEffectHostility(int amount)
		{
			monitor.AddEffectHostility(amount);
		}

		public void RemoveEffectHostility(int amount)
		{
			monitor.RemoveEffectHostility(amount);
		}

		public void ChangePoints(int amount)
		{
			if (DebugModes.DeepLogs)
			{
				Log.Info($"[HOS] Add {amount} points of hostility");
			}

			Points.Value += amount;
			CheckForLevelChange();
		}

		public void CheckForLevelChange()
		{
			// Recursion handles a single change that crosses several thresholds. For example, with
			// thresholds 10 and 20, at level 0 with 25 points it goes to level 1 with 15 points
			// and stops.
			if (Points.Value >= GetPointsForNextLevel() && !IsMaxLevel())
			{
				LevelUp();
				CheckForLevelChange();
			}
			else if (Points.Value < 0 && !IsFirstLevel())
			{
				// Falls only when points are negative. For example, at level 1 with -3 points and
				// a level-0 threshold of 10, it goes to level 0 with 7 points. At level 0, points
				// may stay negative.
				LevelDown();
				CheckForLevelChange();
			}
		}

		private void LevelUp()
		{
			// Effects are recalculated for the new level first. The threshold is then subtracted
			// while Level still holds the old level, so the old level's pointsToLeave is used.
			AddResolveEffect();
			RecalculateEffectsFor(Level.Value + 1);
			Points.Value -= GetPointsForNextLevel();
			Level.Value += 1;

			OnLevelUp.OnNext(Level.Value);

			if (DebugModes.DeepLogs)
			{
				Log.Info($"[HOS] Hostility level up to {Level.Value}. Points {Points.Value}");
			}
		}

		private void LevelDown()
		{
			RemoveResolveEffect();
			RecalculateEffectsFor(Level.Value - 1);
			Points.Value = GetPointsForPrevLevel() + Points.Value;
			Level.Value -= 1;

			OnLevelDown.OnNext(Level.Value);

			if (DebugModes.DeepLogs)
			{
				Log.Info($"[HOS] Hostility level down to {Level.Value}. Points {Points.Value}");
			}
		}

		private void AddResolveEffect() 
		{
			// Each level up adds one penalty per race that has one, and LevelDown removes one, so
			// penalties track the number of levels gained.
			foreach (var race in RacesService.Races)
			{
				if (race.hostilityPenalty != null)
				{
					ResolveService.AddRaceEffect(race.Name, race.hostilityPenalty);
				}
			}
		}
		private void RemoveResolveEffect() 
		{
			foreach (var race in RacesService.Races)
			{
				if (race.hostilityPenalty != null)
				{
					ResolveService.RemoveRaceEffect(race.Name, race.hostilityPenalty);
				}
			}
		}

		private void RecalculateEffectsFor(int level)
		{
			// The lists are rebuilt in place; any holder of these list references sees the update.
			CurrentSimpleEffects.Clear();
			foreach (var effect in AllSimpleEffects)
			{
				if (SeasonEffectsService.GetMinHostility(effect) <= level)
				{
					CurrentSimpleEffects.Add(effect);
				}
			}
			CurrentConditionalEffects.Clear();
			foreach (var effect in AllConditionalEffects)
			{
				if (SeasonEffectsService.GetMinHostility(effect) <= level)
				{
					CurrentConditionalEffects.Add(effect);
				}
			}
		}
		
		public float GetMultiplier()
		{
			return BiomeService.Hostility.multiplayer;
		}
		public int GetAmountForDifficulty(int amount)
		{
			// Scales a raw amount by the biome multiplier. For example, 4 at 1.5 gives 6.
			return Mathf.RoundToInt(GetMultiplier() * amount);
		}

		public void ChangeSource(HostilitySource source, int change)
		{
			monitor.ChangeSource(source, change);
		}

		public void SetSource(HostilitySource source, int amount)
		{
			monitor.SetSource(source, amount);
		}

		public int GetSourceAmount(HostilitySource source)
		{
			return monitor.GetSource(source);
		}

		public int GetPointsFor(HostilitySource source)
		{
			return monitor.GetPointsFor(source);
		}

		public int GetPointsForEachSource(HostilitySource source)
		{
			return monitor.GetPointsForEachSource(source);
		}

		public void BlockSource(HostilitySource source, string owner)
		{
			monitor.BlockSource(source, owner);
		}

		public void ReleaseSource(HostilitySource source, string owner)
		{
			monitor.ReleaseSource(source, owner);
		}
	}
}
