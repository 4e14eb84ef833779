/*
 * Starts each given service's Load without awaiting it, so the loads run concurrently, then polls
 * every Update frame until all report Loaded; the controller's token cancels the wait.
 */
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace Rendania.Services {
	public class ServicesLoader : Serviceable, IServicesLoader {
		private readonly List<IService> toLoad = new();

		public ServicesLoader(List<IService> toLoad) => this.toLoad = toLoad;

		public async UniTask Load() {
			foreach (var s in toLoad)
				s.Load().Forget();

			await UniTask.WaitUntil(AllServicesLoaded, PlayerLoopTiming.Update, Controller.GetToken());
		}

		private bool AllServicesLoaded() => toLoad.All(s => s.Loaded);
	}
}
