/*
 * Defines a world map event. It holds options, each a WorldEventLogic addressed by index, and
 * distance ranges that weight where the event spawns. ExecuteDecision stores the chosen index in
 * state.decisionIndex. CancelExecution, GameStarted and GameFinished then route through that
 * stored index. Calling them while no decision is recorded (-1) throws from GetOption.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;
using Rendania.Model.Sound;
using Rendania.WorldMap;
using Rendania.WorldMap.Controllers;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model.Audio;
using System;
using Rendania.Model.Meta;
using Rendania.Model.WorldEvents;

namespace Rendania.Model {

	[CreateAssetMenu(menuName = "Rendania/WorldMap/World Event")]
	public class WorldEventModel : SO, IValidable {

		protected const string CategoryMain = "Main";
		protected const string CategoryLogics = "Logics";

		public bool isInDemo;
		public Sprite icon;
		public SoundRef interactionSound;
		public LocaText displayName;
		public LocaText description;
		public WorldEvent prefab;

		[SerializeField]
		WorldEventRange[] ranges;

		public WorldEventLogic[] options;

		public int OptionsCount => options.Length;

		public string GetDescriptionForOption(int index) => GetOption(index).GetDescription();
		public string GetTooltipForOption(int index) => GetOption(index).GetTooltipDescription();
		public string GetExecutionBlockReason(int index) => GetOption(index).GetExecutionBlockReason();
		public bool CanExecute(int index) => GetOption(index).CanBeExecuted();

		public async UniTask<bool> ExecuteDecision(WorldEventState state, int index) {
			// The index is stored before the await, so it is already set while the option
			// executes. A false result resets it to -1, leaving no decision recorded.
			state.decisionIndex = index;
			var result = await GetOption(index).Execute(state);
			if (!result) {
				state.decisionIndex = -1;
			}
			return result;
		}

		public string GetResultDescriptionForOption(int index) => GetOption(index).GetResultDescription();

		/// <summary>
		/// Uses the index saved by ExecuteDecision, not a caller-given one.
		/// </summary>
		public void CancelExecution(WorldEventState state) => GetOption(state.decisionIndex).CancelExecution(state);

		/// <summary>
		/// The state is marked active before the chosen option is notified.
		/// </summary>
		public void GameStarted(WorldEventState state) {
			state.isActive = true;
			GetOption(state.decisionIndex).GameStarted(state);
		}

		/// <summary>
		/// The state is marked inactive before the chosen option gets the result.
		/// </summary>
		public void GameFinished(WorldEventState state, bool hasWon) {
			state.isActive = false;
			GetOption(state.decisionIndex).GameFinished(state, hasWon);
		}

		public CycleEffectModel[] GetEffectsForDecision(int index) {
			return GetOption(index).GetEffects();
		}

		/// <summary>
		/// Any index that HasIndex rejects raises IndexOutOfRangeException naming this asset.
		/// </summary>
		WorldEventLogic GetOption(int index) {
			if (!ListShuffler.HasIndex(options, index)) {
				throw new IndexOutOfRangeException($"{Name} has logic with index {index}");
			}
			return options[index];
		}

		/// <summary>
		/// Every option must allow drawing. An event with no options passes.
		/// </summary>
		public bool CanBeDrawn() {
			foreach (var option in options) {
				if (!option.CanBeDrawn()) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Same first-match rule as ModifierModel, but with no offset. A distance outside all
		/// ranges gives 0.
		/// </summary>
		public int GetWeightForDistance(int distance) {
			foreach (var range in ranges) {
				if (InDistance(distance, range)) {
					return range.weight;
				}
			}

			return 0;
		}

		bool InDistance(int distance, WorldEventRange range) {
			return distance >= range.range.x && distance <= range.range.y;
		}

		/// <summary>
		/// Reads the first range, so ranges must be sorted ascending. An empty array gives
		/// int.MaxValue here and int.MinValue for the maximum.
		/// </summary>
		public int GetMinDistance() {
			if (ranges.Length == 0) {
				return int.MaxValue;
			}

			return ranges[0].range.x;
		}

		public int GetMaxDistance() {
			if (ranges.Length == 0) {
				return int.MinValue;
			}

			return ranges.Last().range.y;
		}

		public bool CanSpawnInDistance(int distance) {
			return ranges.Any(r => InDistance(distance, r));
		}

		List<string> IValidable.GetProblems() {
			var problems = new List<string>();

			// Flags every range whose weight is not positive.
			if (ranges.Any(r => r.weight <= 0)) {
				problems.Add("Range has to greater than 0!");
			}

			return problems;
		}

		/// <summary>
		/// Both ends of range are inclusive.
		/// </summary>
		public class WorldEventRange {
			public Vector2Int range;
			[Range(1, 1000)]
			public int weight;
		}
	}
}
