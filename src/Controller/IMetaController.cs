/*
 * Exposes meta services and a DestroyController call.
 */
using Rendania.Services;

namespace Rendania.Controller
{
	public interface IMetaController
	{
		public IMetaServices MetaServices { get; }

		public void DestroyController();
	}
}
