/*
 * Implements the platform interface with no platform backend behind it. It always reports ready,
 * uses 2 as the achievement unlock interval, only logs achievement and keyboard requests, and
 * opens the configured wishlist URL.
 */
using Rendania.Model.Configs;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Services
{
	public class DummyPlatformService : Service, IPlatformService
	{
		public bool IsReady => true;

		public float AchivUnlockInterval => 2;


		#region IPlatformService

		public bool IsHandheldDevice() => Serviceable.Build.InternalDebug && Serviceable.Build.simulateHandheld;


		public void UnlockAchievement(string achievementId)
		{
			Log.Info("[ACH] Would unlock " + achievementId);
		}

		public void Wishlist()
		{
			Application.OpenURL(Serviceable.Settings.platformsConfig.EpicWishlistURL);
		}

		public void ShowInputKeyboard(ExternalKeyboardType type, ExternalKeyboardPosition position)
		{
			Log.Info($"Would show external {type} keyboard positioned on {position}");
		}
		#endregion
	}
}
