/*
 * Keeps a pool of on-screen trader indicators in sync with trade state. On game ready it
 * subscribes to trader arrivals, departures, extra traders, assaults and trading post changes. It
 * also rebuilds once on the next frame to restore indicators for visits already in progress. Each
 * event rebuilds the whole list, and the trader events also play sounds.
 */
namespace Rendania.Trade.Controller
{
	using Cysharp.Threading.Tasks;
	using Rendania.Buildings;
	using Rendania.Model;
	using Rendania.Model.State;
	using Rendania.Model.Trade;
	using Rendania.Sound;
	using Rendania.Trade.View;
	using System.Collections.Generic;
	using UniRx;
	using UnityEngine;

	public class TraderIndicatorController : GameMB
	{
		[SerializeField]
		List<TraderIndicator> indicators;

		void Start()
		{
			CallWhenGameReady(SetUp);
		}

		void SetUp()
		{
			PrepareForEvents();
			RestoreIndicatorNextFrame();
		}

		void PrepareForEvents()
		{
			TradeService.OnTraderArrived
				.Subscribe(OnTraderArrived)
				.AddTo(this);
			TradeService.OnTraderDepartured
				.Subscribe(OnTraderDeparture)
				.AddTo(this);
			// Extra-trader additions, trading post changes, moves and assaults are handled one
			// frame after the event.
			TradeService.OnExtraTraderAdded
				.DelayFrame(1)
				.Subscribe(OnTraderArrived)
				.AddTo(this);
			TradeService.OnExtraTraderRemoved
				.Subscribe(OnTraderDeparture)
				.AddTo(this);
			GameBlackboardService
				.TradingPostFinished
				.DelayFrame(1)
				.Subscribe(Rebuild)
				.AddTo(this);
			GameBlackboardService
				.TradingPostRemoved
				.DelayFrame(1)
				.Subscribe(Rebuild)
				.AddTo(this);
			// Only moves of a TradingPost affect indicator positions.
			GameBlackboardService
				.BuildingMoveFinished
				.Where(b => b is TradingPost)
				.DelayFrame(1)
				.Subscribe(Rebuild)
				.AddTo(this);
			TradeService.OnTraderAssaulted
				.DelayFrame(1)
				.Subscribe(OnTraderAssaulted)
				.AddTo(this);
		}

		/// <summary>
		/// Slots are filled in order: the main visit first, then each extra visit whose indicator
		/// is not dismissed. HideRest then hides every slot from i onward. Example: with the main
		/// trader shown and two extra visits, one of them dismissed, slots 0 and 1 are used and
		/// slots from 2 are hidden.
		/// </summary>
		void Rebuild()
		{
			var i = 0;
			if (ShouldShowMainIndiciator())
			{
				this.GetOrCreate(indicators, i++)
					.Show(TradeService.GetCurrentMainVisit());
			}
			foreach (var visit in StateService.Trade.extraVisits)
			{
				if (visit.indicatorDismissed)
				{
					continue;
				}
				this.GetOrCreate(indicators, i++)
					.Show(visit);
			}
			this.HideRest(indicators, i);
		}

		bool ShouldShowMainIndiciator()
		{
			// The main indicator needs a trading post to point at.
			return TradeService.IsMainTraderInTheVillage() &&
						!TradeService.GetCurrentMainVisit().indicatorDismissed &&
						BuildingsService.TradingPosts.Count > 0;
		}

		void RestoreIndicatorNextFrame()
		{
			RestoreIndicatorNextFrameAsync().Forget();
		}

		async UniTaskVoid RestoreIndicatorNextFrameAsync()
		{
			await Tasks.Yield(GetDestroyToken());
			// The rebuild is skipped when there is no main trader and no extra visit.
			if (TradeService.IsMainTraderInTheVillage() || StateService.Trade.extraVisits.Count > 0)
			{
				Rebuild();
			}
		}

		void OnTraderArrived(TraderVisitState visit)
		{
			Rebuild();
			MB.SoundsManager.PlaySoundEffect(MB.Sounds.TraderArrival);
			// Two sounds play: the shared arrival sound and the trader's own, if it has one. A
			// null from the missing set is passed on as is.
			MB.SoundsManager.PlaySoundEffect(TradeService.GetTrader(visit).arrivalSound?.GetNext());
		}

		void OnTraderDeparture(TraderVisitState visit)
		{
			Rebuild();
			MB.SoundsManager.PlaySoundEffect(MB.Sounds.TraderDeparture);
			MB.SoundsManager.PlaySoundEffect(TradeService.GetTrader(visit).departureSound?.GetNext());
		}

		void OnTraderAssaulted()
		{
			Rebuild();
			MB.SoundsManager.PlaySoundEffect(MB.Sounds.TraderAssault);
		}

		void EditorSetUp()
		{
			this.EnsureArray(indicators, out indicators);
		}
	}
}
