/*
 * Keeps its GameObject active only if RacesService reports the configured race, which is checked
 * once the game is ready. With no race set, it logs an error and leaves the object unchanged.
 */
using Rendania.Model;

using UnityEngine;

namespace Rendania.View.Utils
{
	public class RaceDependentElement : GameMB
	{
		[SerializeField] private RaceModel race;

		void Start()
		{
			if (race == null)
			{
				Log.Error($"No race specified on {name}", this);
				return;
			}

			CallWhenGameReady(AdjustContent);
		}

		void AdjustContent()
		{
			gameObject.SetActive(RacesService.HasRace(race));
		}
	}
}
