/*
 * Generic base for hook monitors that keep one tracker per HookState. Monitor builds a tracker
 * through the subclass, seeds it once with the current value when asked to, attaches the subclass
 * handle, then stores it by state. Remove and Dispose act on the stored trackers. The preview and
 * init getters downcast the model to T and return zero unless overridden.
 */
using System.Collections.Generic;
using Rendania.Model.Effects;
using Rendania.Services;

namespace Rendania.Controller.Effects {
	public abstract class HookMonitor<T,U> : Serviceable,IHookMonitor where T : HookLogic where U : HookTracker<T> {
		protected Dictionary<HookState, U> tracked = new Dictionary<HookState, U>();

		#region Init

		public void Monitor(HookState state, HookLogic model, HookedEffectModel effectModel, HookedEffectState effectState)
		{
			// The cast throws if model is not a T, so callers must route each model to the monitor
			// for its type.
			var tracker = CreateTracker(state, (T)model, effectModel, effectState);
			CheckForInitValue(tracker);
			AddHandle(tracker);
			// Add throws for a state that is already monitored, even though its tracker was
			// already created and handled.
			tracked.Add(state, tracker);
		}

		protected virtual void CheckForInitValue(U tracker)
		{
			if (!ShouldInitValue(tracker))
				return;

			// Once the flag is set, ShouldInitValue returns false for this state on any later
			// call.
			SetAsInitialized(tracker);
			InitValue(tracker);
		}
		
		protected void SetAsInitialized(U tracker)
		{
			tracker.hookState.initialized = true;
		}

		protected virtual bool ShouldInitValue(U tracker)
		{
			return tracker.model.startWithCurrentValue && !tracker.hookState.initialized;
		}
		
		protected abstract void InitValue(U tracker);
		
		protected abstract void AddHandle(U tracker);
		
		#endregion
		
		public void Remove(HookState state)
		{
			// The indexer throws KeyNotFoundException for a state that is not monitored.
			tracked[state].Remove();
			tracked.Remove(state);
		}
		
		public void Dispose()
		{
			// Trackers are disposed but stay in the dictionary.
			foreach (var model in tracked.Values) {
				model.Dispose();
			}
		}

		protected abstract U CreateTracker(HookState state, T model, HookedEffectModel effectModel, HookedEffectState effectState);

		public int GetFiredAmountPreview(HookLogic model) => GetFiredAmountPreviewFor((T)model);
		public float GetInitFloatAmount(HookLogic model) => GetInitFloatValueFor((T)model);
		public int GetInitAmount(HookLogic model) => GetInitValueFor((T)model);
		public int GetInitProgress(HookLogic model) => GetInitProgressFor((T)model);
		public float GetInitProgressFloat(HookLogic model) => GetInitProgressFloatFor((T)model);

		protected virtual int GetFiredAmountPreviewFor(T model) => 0;
		protected virtual float GetInitFloatValueFor(T model) => 0;
		protected virtual int GetInitValueFor(T model) => 0;
		protected virtual int GetInitProgressFor(T model) => 0;
		protected virtual float GetInitProgressFloatFor(T model) => 0;
	}
}
