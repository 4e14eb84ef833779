/*
 * Game-rule enums: profession logic with grouped explicit values, resolve effect kinds, seasons,
 * season effect kinds and season quarters.
 */
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Controller;
using Rendania.Controller.Effects;
using Rendania.Controller.Generator;
using Rendania.Model.Generator;
using Rendania.Model.Effects;
using Rendania.WorldMap;

namespace Rendania.Model
{
	public enum ProfessionLogic
	{
		None,
		//domestic
		Clerk = 10,
		//production
		Builder = 30,
		Farmer = 40,
		WorkshopWorker = 60,
		Miner = 80,
		FireKeeper = 90,
		//exploration
		Gatherer = 100,
		Forager = 110,
		CollectorWorker = 120,
		Scout = 130,
		BlightFighter = 140,
		Geologist = 150,
		//waterworks
		RainCatcherWorker = 160,
		//inter-city traiding
		Hauler = 170,
	}

	public enum ResolveEffectType
	{
		Other,
		Need,
		Race,
		Global
	}

	public enum Season
	{
		Drizzle,
		/// <summary>
		/// Spring, Bloom and Night all equal Drizzle (0); Clearance is then 1 and Storm 2.
		/// </summary>
		Spring = Drizzle, Bloom = Drizzle, Night = Drizzle,
		Clearance,
		Storm
	}

	public enum SeasonEffectType
	{
		SimplePerk,
		/// <summary>
		/// Perk aliases SimplePerk (0) and Hex aliases SimpleNonPerk (1), so Conditional is 2.
		/// </summary>
		Perk = SimplePerk,
		SimpleNonPerk,
		Hex = SimpleNonPerk,
		Conditional
	}

	public enum SeasonQuarter
	{
		First,
		Second,
		Third,
		Fourth
	}
}
