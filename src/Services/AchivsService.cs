/*
 * Queues platform achievement ids for achievement goals and sends them one at a time. Once meta
 * services finish init, it scans goals already completed and shown, then listens for newly
 * completed goals, while a repeating timer drains the queue. Experimental and demo builds do
 * neither.
 */
using System.Collections.Generic;
using Rendania.Controller;
using Rendania.Model.Goals;
using Rendania.Model.Meta;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
	public class AchivsService : MetaService, IAchivsService
	{
		private Queue<string> achivsToComplete = new Queue<string>();

		protected override Cysharp.Threading.Tasks.UniTask OnLoading()
		{
			Serviceable.MetaServices.AddInitCallback(SetUp);
			return base.OnLoading();
		}

		private void SetUp()
		{
			if (Serviceable.Build.isExperimental || Serviceable.Build.isDemo)
			{
				return;
			}
			
			ValidateCompletedGoals();
			PrepareForEvents();
		}

		private void PrepareForEvents()
		{
			Serviceable.GoalsService.OnGoalCompleted
				.Subscribe(CheckForAchiv)
				.AddTo(destroyDisposables);

			Serviceable.RXService.Interval(Serviceable.PlatformService.AchivUnlockInterval)
				.Subscribe(_ => SendAchivs())
				.AddTo(destroyDisposables);
		}

		private void ValidateCompletedGoals()
		{
			foreach (GoalState goal in Serviceable.MetaStateService.Goals.goals)
			{
				// Both flags must be set; a completed goal that is not yet shown is skipped here.
				if (goal.completed && goal.shown)
				{
					CheckForAchiv(goal);
				}
			}
		}

		private void CheckForAchiv(GoalState goal)
		{
			var model = Serviceable.Settings.GetGoal(goal.model);
			if (model.isAchiv)
			{
				Unlock(model.GetPlatformAchivId());
			}
		}

		private void Unlock(string achivId)
		{
			achivsToComplete.Enqueue(achivId);
		}

		private void SendAchivs()
		{
			// Only one id leaves per tick, so three queued ids take three ticks; while the
			// platform is not ready, ids stay queued.
			if (achivsToComplete.Count == 0 || !Serviceable.PlatformService.IsReady)
			{
				return;
			}
			
			Serviceable.PlatformService.UnlockAchievement(achivsToComplete.Dequeue());
		}
	}
}
