/*
 * Holds a time-scale lock while the current cornerstone pick offers any effect flagged ethereal,
 * and releases it once no such option remains. Showing the pick popup, picking rewards and
 * rerolling all rerun the same check. A player input during the lock opens a decision popup;
 * confirming it strips the ethereal options and releases with unpause.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Controller.Effects;
using Rendania.Model;
using UniRx;
using UnityEngine;
using UnityEngine.TextCore;

namespace Rendania.Controller.Effects {
	public class EtherealEffectsController : GameMB {

		private RewardPickState PickState => CornerstonesService.GetCurrentPick();

		/// <summary>
		/// Tracks whether this controller holds the TimeScaleService lock, so Lock and Release run
		/// only on a change of state.
		/// </summary>
		private bool isLocked = false;
		/// <summary>
		/// After a pick, release auto-unpauses only when the game was not paused before the lock
		/// was taken.
		/// </summary>
		private bool wasPausedBeforePick = false;
		

		private void Start()
		{
			CallWhenGameReady(SetUp);
		}

		private void SetUp()
		{
			CheckForLock(false);
			PrepareForEvents();
		}

		private void PrepareForEvents()
		{
			GameBlackboardService.OnCornerstonesPopupShown
								 .Subscribe(_ => CheckForLock(false))
								 .AddTo(this);

			CornerstonesService.OnRewardsPicked
							   .Subscribe(_ => CheckForLock(!wasPausedBeforePick))
							   .AddTo(this);

			CornerstonesService.OnReroll
							   .Subscribe(_ => CheckForLock(false))
							   .AddTo(this);
		}

		private void CheckForLock(bool autoUnpause)
		{
			var shouldBeLocked = ShouldBeLocked();
			if (shouldBeLocked && !isLocked)
				Lock();
			else if (!shouldBeLocked && isLocked)
				Release(autoUnpause);
		}

		private bool ShouldBeLocked()
		{
			// False when there is no current pick; otherwise true if any option's effect is
			// ethereal.
			return PickState is {
				options: var options
			} && options.Any(e => Settings.GetEffect(e).isEthereal);
		}

		private void Lock()
		{
			isLocked = true;
			// Read before TimeScaleService.Lock is called.
			wasPausedBeforePick = TimeScaleService.IsPaused();

			TimeScaleService.Lock(this, OnPlayerInput);
		}

		private void Release(bool autoUnpause)
		{
			TimeScaleService.Release(this, autoUnpause);
			isLocked = false;
		}

		private void OnPlayerInput()
		{
			ShowDecisionPopup().Forget();
		}

		private async UniTaskVoid ShowDecisionPopup()
		{
			var show = await GetDecisionPopup().Show(GetText("GameUI_EtherealDecisionPopup_Header"), GetText("GameUI_EtherealDecisionPopup_Desc"));
			// On decline nothing is released, so the lock stays in place.
			if (!show)
				return;
			
			// With the ethereal options gone, later checks no longer find a reason to lock.
			CornerstonesService.RemoveEtherealOptions();
			Release(true);
		}
	}
}
