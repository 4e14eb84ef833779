/*
 * Decides whether buildings, effects, orders and relics may appear in the current game by checking
 * their usability tags against map, meta-perk and trade conditions. Each Fits overload runs a
 * chain of early-return checks: the first failing check rejects the model, and reaching the end
 * accepts it. A relic that carries an order must also pass the order checks and the order's logic
 * checks. Locked effect tags are held as ModelTag objects in memory and as tag names in saved
 * state. They are rebuilt from state while loading, and Add and Remove keep both copies in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Orders;
using Rendania.Services.World;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Services
{
	public class FitnessService : GameService, IFitnessService
	{
		protected override IService[] GetDependencies() => new IService[] { Serviceable.StateService };

		private ConditionsConfig Config => Serviceable.Settings.conditionsConfig;

		/// <summary>
		/// Resolved tags that block effects; must mirror LockedEffectsState, which stores the same
		/// tags by name so they survive saving.
		/// </summary>
		private readonly List<ModelTag> lockedEffectsTags = new();

		private List<string> LockedEffectsState => Serviceable.StateService.Effects.lockedEffectsTags;

		protected override UniTask OnLoading()
		{
			// Rebuilds tags from saved names before loading completes, so IsLockedByExternalTag
			// sees tags locked earlier in this game.
			RestoreLockedEffectsTags();
			return base.OnLoading();
		}

		private void RestoreLockedEffectsTags()
		{
			foreach (var effect in LockedEffectsState)
			{
				lockedEffectsTags.Add(Serviceable.Settings.GetTag(effect));
			}
		}

		public bool Fits(BuildingModel building)
		{
			if (NoGrassOnMap() && HasTag(building, Config.grassTag))
			{
				return false;
			}

			if (NoOreOnMap() && HasTag(building, Config.oreTag))
			{
				return false;
			}

			if (IsTradingBlocked() && HasTag(building, Config.tradeTag))
			{
				return false;
			}

			if (IsBlockedByRace(building))
			{
				return false;
			}

			return true;
		}

		public bool Fits(EffectModel effect)
		{
			// Effects that are neither perks nor flagged with forcePerkChecks skip every check
			// below and always fit.
			if (!effect.IsPerk && !effect.forcePerkChecks)
			{
				return true;
			}

			// Ethereal effects are rejected while the effects service reports pause as blocked.
			if (effect.isEthereal && IsPauseLocked())
			{
				return false;
			}

			if (NoGrassOnMap() && HasTag(effect, Config.grassTag))
			{
				return false;
			}

			if (NoOreOnMap() && HasTag(effect, Config.oreTag))
			{
				return false;
			}

			if (IsTradingBlocked() && HasTag(effect, Config.tradeTag))
			{
				return false;
			}

			if (NoBlight() && HasTag(effect, Config.blightTag))
			{
				return false;
			}

			if (NoRainpunk() && HasTag(effect, Config.rainpunkTag))
			{
				return false;
			}

			if (NoStorageHaulers() && HasTag(effect, Config.storageHaulersTag))
			{
				return false;
			}

			if (IsBlockedByRace(effect))
			{
				return false;
			}

			if (IsLockedByExternalTag(effect))
			{
				return false;
			}

			return true;
		}

		public bool Fits(OrderModel order)
		{
			if (IsBlockedByBiome(order))
			{
				return false;
			}

			if (IsBlockedByRace(order))
			{
				return false;
			}

			if (NoRainpunk() && HasTag(order, Config.rainpunkTag))
			{
				return false;
			}

			return true;
		}

		public bool Fits(RelicModel relic)
		{
			if (IsLockedByDemo(relic))
			{
				return false;
			}

			if (IsBlockedByRace(relic))
			{
				return false;
			}

			if (NoBlight() && HasTag(relic, Config.blightTag))
			{
				return false;
			}

			if (NoRainpunk() && HasTag(relic, Config.rainpunkTag))
			{
				return false;
			}

			if (NoGrassOnMap() && HasTag(relic, Config.grassTag))
			{
				return false;
			}

			if (NoOreOnMap() && HasTag(relic, Config.oreTag))
			{
				return false;
			}

			// The attached order must pass both its own Fits checks and its logic checks; a relic
			// whose order is excluded on the current biome is rejected even if all relic tags
			// pass.
			if (relic.hasOrder)
			{
				if (!Fits(relic.orderModel) || !LogicsFits(relic.orderModel))
				{
					return false;
				}
			}

			return true;
		}

		public bool NoGrassOnMap()
		{
			// A ratio at or below zero counts as no grass.
			return Serviceable.StateService.Effects.grassAmountRatio <= 0f;
		}

		public bool NoOreOnMap()
		{
			return Serviceable.StateService.World.ore.Count == 0;
		}

		public bool NoBlight()
		{
			return !Serviceable.ConditionsService.IsBlightActive();
		}

		public bool NoStorageHaulers()
		{
			return !Serviceable.MetaPerksService.AreAnyStorageHaulersUnlocked();
		}

		public bool NoRainpunk()
		{
			return !Serviceable.MetaPerksService.IsRainpunkEnabled();
		}

		private bool IsTradingBlocked() => Serviceable.TradeService.IsTradingBlocked();

		private bool HasTag(BuildingModel building, ModelTag tag) => building.usabilityTags.Contains(tag);
		private bool HasTag(EffectModel effect, ModelTag tag) => effect.usabilityTags.Contains(tag);
		private bool HasTag(OrderModel order, ModelTag tag) => order.usabilityTags.Contains(tag);

		private bool IsBlockedByRace(BuildingModel building) => IsBlockedByRace(building.usabilityTags);
		private bool IsBlockedByRace(EffectModel effect) => IsBlockedByRace(effect.usabilityTags);
		private bool IsBlockedByRace(OrderModel order) => IsBlockedByRace(order.usabilityTags);

		private bool IsBlockedByBiome(OrderModel order) => order.excludeOnBiomes.Contains(Serviceable.Biome);

		/// <summary>
		/// Every usability tag is passed to IsRevealed, and the first one it reports as not
		/// revealed blocks the model; a model with no tags is never blocked.
		/// </summary>
		private bool IsBlockedByRace(ModelTag[] tags)
		{
			foreach (var tag in tags)
			{
				if (!Serviceable.RacesService.IsRevealed(tag))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Applies only in demo builds, where relics not flagged isInDemo are rejected.
		/// </summary>
		private bool IsLockedByDemo(RelicModel relic) => Serviceable.Build.isDemo && !relic.isInDemo;

		private bool IsPauseLocked() => Serviceable.EffectsService.IsPauseBlocked();

		private bool LogicsFits(OrderModel order)
		{
			foreach (var logic in order.GetLogics(0))
			{
				// A logic returning false rejects the order; a logic that throws is logged and the
				// order counts as fitting, skipping any remaining logics.
				try
				{
					if (!logic.CanBePicked())
					{
						return false;
					}
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					return true;
				}
			}

			return true;
		}

		private bool IsLockedByExternalTag(EffectModel effect)
		{
			foreach (var property in lockedEffectsTags)
			{
				// An effect is locked if any one of its usability tags is in the locked list.
				if (effect.usabilityTags.Contains(property))
				{
					return true;
				}
			}

			return false;
		}

		public void AddLockedEffectsTag(ModelTag tag)
		{
			// Both lists accept duplicates, and List.Remove drops only the first match, so adding
			// a tag twice needs two removals to unlock it.
			lockedEffectsTags.Add(tag);
			LockedEffectsState.Add(tag.Name);
		}

		public void RemoveLockedEffectsTag(ModelTag tag)
		{
			lockedEffectsTags.Remove(tag);
			LockedEffectsState.Remove(tag.Name);
		}
	}
}
