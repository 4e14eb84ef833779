/*
 * Saved custom game layouts: a container list plus, per layout, a seed, biome, difficulty and
 * setting choices kept mostly as names and indices. The trade town struct pairs a map field with a
 * faction name and defines ==, != and Equals all on those two values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Model.State.CustomGames
{
	public class CustomGamesState
	{
		/// <summary>
		/// Only a constant; nothing here caps the layouts list at this count.
		/// </summary>
		public const int LayoutsAmount = 6;

		public List<CustomGameLayout> layouts = new List<CustomGameLayout>();
	}
	public class CustomGameLayout
	{
		public string name;

		public long lastChange;

		public int seed;

		public string biome;

		public int difficultyIndex;

		public List<string> modifiers = new List<string>();

		public List<string> races = new List<string>();

		public List<Good> embarkGoods = new List<Good>();

		public List<string> embarkEffects = new List<string>();

		public bool isBlightActive;

		public int blightFootprintIndex;

		public int blightCorruptionIndex;

		public int reputationIndex;

		public int reputationPenaltyIndex;

		public int reputationPenaltyRateIndex;

		public int drizzleDurationIndex;

		public int clearanceDurationIndex;

		public int stormDurationIndex;

		public int positiveSeasonalEffectsAmount;

		public int negativeSeasonalEffectsAmount;

		/// <summary>
		/// Unlike the other lists, this one has no initializer and stays null until assigned.
		/// </summary>
		public List<SeasonalEffect> seasonalEffects;

		public List<CustomGameTradeTownData> tradeTownsFactions = new List<CustomGameTradeTownData>();
	}
	public struct CustomGameTradeTownData
	{
		public Vector3Int field;

		public string faction;

		public static bool operator ==(CustomGameTradeTownData t1, CustomGameTradeTownData t2)
		{
			if (t1.field == t2.field)
			{
				return t1.faction == t2.faction;
			}
			return false;
		}

		public static bool operator !=(CustomGameTradeTownData c1, CustomGameTradeTownData c2)
		{
			if (c1.field == c2.field)
			{
				return c1.faction != c2.faction;
			}
			return true;
		}

		public override bool Equals(object obj)
		{
			if (obj is CustomGameTradeTownData)
			{
				CustomGameTradeTownData customGameTradeTownData = (CustomGameTradeTownData)obj;
				if (field == customGameTradeTownData.field)
				{
					return faction == customGameTradeTownData.faction;
				}
			}
			return false;
		}

		/// <summary>
		/// Hashes faction and field so values that are Equal hash alike; a null faction hashes
		/// through the default comparer without throwing.
		/// </summary>
		public override int GetHashCode()
		{
			return ((unchecked(221287967 * -1521134295) + EqualityComparer<string>.Default.GetHashCode(faction)) * -1521134295) + field.GetHashCode();
		}
	}
}
