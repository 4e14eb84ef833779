/*
 * Answers whether a placement lies within range of a lit hearth, and keeps houses grouped by
 * effective level (model level plus upgrade level). Groups are kept in a dictionary ordered from
 * highest level to lowest.
 */
using Rendania.Buildings;
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Services
{
	public class HousingService : GameService, IHousingService
	{
		public bool IsInHearthRange(House house)
		{
			return IsInHearthRange(house.Field, house.Size);
		}

		public bool IsInHearthRange(Vector2Int field, Vector2Int size)
		{
			foreach (var h in BuildingsService.Hearths.Values)
			{
				// Returns at the first lit hearth in range. Unlit hearths never count.
				if (h.IsFireOn() && h.IsInRange(field, size))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The descending comparer makes enumeration start at the highest level.
		/// </summary>
		public SortedDictionary<int, List<House>> SortedHouses { get; } = new SortedDictionary<int, List<House>>(new DescendingComparer<int>());

		public void Register(House house)
		{
			if (!SortedHouses.ContainsKey(GetLevel(house)))
			{
				SortedHouses.Add(GetLevel(house), new List<House>());
			}
			SortedHouses[GetLevel(house)].Add(house);
		}

		public void Unregister(House house)
		{
			if (!SortedHouses.ContainsKey(GetLevel(house)))
			{
				SortedHouses.Add(GetLevel(house), new List<House>());
			}
			// If the level had no entry, an empty list is created first, so the removal simply
			// finds nothing.
			SortedHouses[GetLevel(house)].Remove(house);
		}

		public void HouseUpgraded(House house)
		{
			if (!SortedHouses.ContainsKey(GetLevel(house)))
			{
				SortedHouses.Add(GetLevel(house), new List<House>());
			}
			// The house's level has already risen, so it is removed from the list one level down
			// before being added at its new level.
			SortedHouses[GetLevel(house) - 1].Remove(house);
			SortedHouses[GetLevel(house)].Add(house);
		}

		private int GetLevel(House house)
		{
			return house.model.level + house.state.level;
		}

		class DescendingComparer<T> : IComparer<T> where T : System.IComparable<T>
		{
			public int Compare(T x, T y)
			{
				return y.CompareTo(x);
			}
		}
	}
}
