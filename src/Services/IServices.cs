/*
 * Declares the app-level service container: creating services from a BuildData, loading,
 * destroying, an init callback and one getter per service. IService-based services shown, such as
 * prefs, texts and profiles, appear here, while none of the shown IGameService-based ones do.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.Model.Configs;
using Rendania.Services.DevSaves;
using Rendania.Services.Twitch;

namespace Rendania.Services {
	public interface IServices {
		bool Loaded { get; }

		/// <summary>
		/// The only member here that takes build data; Load takes none.
		/// </summary>
		void CreateServices( BuildData build );
		UniTask Load();
		void Destroy();

		void AddInitCallback( Action onComplete);

		/// <summary>
		/// Every getter is get-only and typed by interface, so callers depend on the contract, not
		/// a concrete class.
		/// </summary>
		ITimeService TimeService { get; }
		IRXService RXService { get; }
		IPopupsService PopupsService { get; }
		IPrefabsService PrefabsService { get; }
		IPrefsService PrefsService { get; }
		IRichTextService RichTextService { get; }
		IPlatformService PlatformService { get; }
		IClientPrefsService ClientPrefsService { get; }
		IBuildingsShortcutsService BuildingsShortcutsService { get; }
		IBackableService BackableService { get; }
		ITextsService TextsService { get; }
		IInputService InputService { get; }
		ITooltipsService TooltipsService { get; }
		IBlackboardService BlackboardService { get; }
		IImageService ImageService { get; }
		IDevSavesService DevSavesService { get; }
		IProfilesService ProfilesService { get; }
		ISavesIOService SavesIOService { get; }
		ICorsairService CorsairService { get; }
		ITwitchService TwitchService { get; }
		ITwitchChattersService TwitchChattersService { get; }
		ITwitchPrefsService TwitchPrefsService { get; }
		ITwitchChatService TwitchChatService { get; }
		ITwitchPollService TwitchPollService { get; }
		IUIService UIService { get; }
		IDeviceService DeviceService { get; }
	}
}
