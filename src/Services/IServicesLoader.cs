/*
 * Declares a single async Load for loading services.
 */
using Cysharp.Threading.Tasks;

namespace Rendania.Services {
	public interface IServicesLoader {
		UniTask Load();
	}
}
