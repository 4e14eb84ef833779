/*
 * Base for analytics that subscribe to streams in Init. Anything added to disposables is released
 * together when Dispose is called.
 */
using System;
using UniRx;

namespace Rendania.Services.Analytics {
	public class InitiableAnalytics : BaseAnalytics, IDisposable {
		protected readonly CompositeDisposable disposables = new();

		protected InitiableAnalytics(IAnalyticsSender sender) : base(sender) { }

		public virtual void Init() { }

		public void Dispose() {
			disposables.Dispose();
		}
	}
}
