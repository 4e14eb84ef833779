/*
 * Monitor takes a HookState together with its logic and its effect model and state, and Remove
 * takes the state back. The other methods return int or float preview and initial values per
 * HookLogic. Their signatures match IHookedEffectsPreviewProvider, although this interface does
 * not derive from it.
 */
using System;

using UnityEngine;
using Sirenix.OdinInspector;

using UniRx;

using Rendania.Controller.Effects;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.Configs;

using static Rendania.Model.Effects.HookState;
using Object = UnityEngine.Object;
using Rendania.Buildings;

namespace Rendania.Controller.Effects
{
	public interface IHookMonitor
	{
		public void Monitor(HookState state, HookLogic model, HookedEffectModel effectModel, HookedEffectState effectState);
		public void Remove(HookState state);
		public void Dispose();

		int GetFiredAmountPreview(HookLogic model);
		float GetInitFloatAmount(HookLogic model);
		int GetInitAmount(HookLogic model);
		int GetInitProgress(HookLogic model);
		float GetInitProgressFloat(HookLogic model);
	}
}
