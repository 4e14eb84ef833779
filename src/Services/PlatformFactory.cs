using Rendania.Model;
using Rendania.Model.Configs;
using UnityEngine;

namespace Rendania.Services
{
	public static class PlatformFactory
	{
		public static IPlatformService Create(BuildData build)
		{
			// The editor always gets the dummy platform. Other builds get it only when the
			// platform is disabled in the build data.
			bool shouldUseDummyPlatform = Application.isEditor || !build.isPlatformEnabled;

			if (shouldUseDummyPlatform)
				return new DummyPlatformService();

			return new SteamService();
		}
	}
}
