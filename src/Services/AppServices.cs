/*
 * Builds the application-wide services, keeps them in one list, loads them all through
 * ServicesLoader and then runs queued callbacks. CreateServices must run before Load: Load only
 * sees what is already in the list, and with an empty list the loader's wait ends at once, so
 * Loaded would turn true with nothing loaded. Code that needs the services registers through
 * AddInitCallback, which runs the callback at once if Loaded is already set and otherwise defers
 * it until LoadingCompleted. Destroy calls OnDestroy on each listed service in creation order.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model.Configs;
using Rendania.Services.DevSaves;
using Rendania.Services.Twitch;
using System;
using System.Collections.Generic;

namespace Rendania.Services {
	public class AppServices : IServices {
		public bool Loaded { get; private set; }
		public IExperimentalLogsService ExperimentalLogsService { get; private set; }
		public IRXService RXService { get; private set; }
		public ITimeService TimeService { get; private set; }
		public IPopupsService PopupsService { get; private set; }
		public IPrefabsService PrefabsService { get; private set; }
		public IPrefsService PrefsService { get; private set; }
		public IRichTextService RichTextService { get; private set; }
		public IPlatformService PlatformService { get; private set; }
		public IClientPrefsService ClientPrefsService { get; private set; }
		public IBuildingsShortcutsService BuildingsShortcutsService { get; private set; }
		public IBackableService BackableService { get; private set; }
		public ITextsService TextsService { get; private set; }
		public IInputService InputService { get; private set; }
		public ITooltipsService TooltipsService { get; private set; }
		public IBlackboardService BlackboardService { get; private set; }
		public IImageService ImageService { get; private set; }
		public IDevSavesService DevSavesService { get; private set; }
		public IProfilesService ProfilesService { get; private set; }
		public ISavesIOService SavesIOService { get; private set; }
		public ICorsairService CorsairService { get; private set; }
		public ITwitchService TwitchService { get; private set; }
		public ITwitchChattersService TwitchChattersService { get; private set; }
		public ITwitchPrefsService TwitchPrefsService { get; private set; }
		public ITwitchChatService TwitchChatService { get; private set; }
		public ITwitchPollService TwitchPollService { get; private set; }
		public IUIService UIService { get; private set; }
		public IDeviceService DeviceService { get; private set; }

		/// <summary>
		/// Multicast delegate that collects callbacks registered before loading finishes;
		/// LoadingCompleted invokes them all in registration order.
		/// </summary>
		private Action loadingCallback;
		
		/// <summary>
		/// Keeps creation order, which is the order in which loads are started and in which Destroy
		/// calls OnDestroy.
		/// </summary>
		private readonly List<IService> allServices = new();

		/// <summary>
		/// Each service is stored in its property and appended to allServices; a service left out
		/// of the list would be skipped by both Load and Destroy. Only the platform service uses
		/// the build data.
		/// </summary>
		public void CreateServices(BuildData build) {
			ExperimentalLogsService = new ExperimentalLogsService();
			allServices.Add(ExperimentalLogsService);
			
			RXService = new RXService();
			allServices.Add(RXService);

			TimeService = new TimeService();
			allServices.Add(TimeService);

			PopupsService = new PopupsService();
			allServices.Add(PopupsService);

			PrefabsService = new PrefabsService();
			allServices.Add(PrefabsService);

			PrefsService = new PrefsService();
			allServices.Add(PrefsService);

			RichTextService = new RichTextService();
			allServices.Add(RichTextService);

			// The factory picks the concrete platform service from the build data.
			PlatformService = PlatformFactory.Create(build);
			allServices.Add(PlatformService);

			ClientPrefsService = new ClientPrefsService();
			allServices.Add(ClientPrefsService);

			BuildingsShortcutsService = new BuildingsShortcutsService();
			allServices.Add(BuildingsShortcutsService);


			BackableService = new BackableService();
			allServices.Add(BackableService);

			TextsService = new TextsService();
			allServices.Add(TextsService);

			InputService = new InputService();
			allServices.Add(InputService);

			TooltipsService = new TooltipsService();
			allServices.Add(TooltipsService);

			BlackboardService = new BlackboardService();
			allServices.Add(BlackboardService);

			ImageService = new ImageService();
			allServices.Add(ImageService);

			DevSavesService = new DevSavesServiceFactory().Create();
			allServices.Add(DevSavesService);

			ProfilesService = new ProfilesService();
			allServices.Add(ProfilesService);

			SavesIOService = new SavesIOService();
			allServices.Add(SavesIOService);

			CorsairService = new CorsairService();
			allServices.Add(CorsairService);

			TwitchService = new TwitchService();
			allServices.Add(TwitchService);

			TwitchChattersService = new TwitchChattersService();
			allServices.Add(TwitchChattersService);

			TwitchPrefsService = new TwitchPrefsService();
			allServices.Add(TwitchPrefsService);

			TwitchPollService = new TwitchPollService();
			allServices.Add(TwitchPollService);

			TwitchChatService = new TwitchChatService();
			allServices.Add(TwitchChatService);

			UIService = new UIService();
			allServices.Add(UIService);

			DeviceService = new DeviceService();
			allServices.Add(DeviceService);
		}

		public async UniTask Load() {
			// Resolves once every listed service reports Loaded; the loads start together rather
			// than one after another.
			await new ServicesLoader(allServices).Load();
			LoadingCompleted();
		}

		/// <summary>
		/// Public, so calling it directly marks the services loaded and fires the callbacks without
		/// waiting for the loader.
		/// </summary>
		public void LoadingCompleted() {
			Log.Info("[Loading] Main Services loading completed!");
			Loaded = true;
			loadingCallback?.Invoke();
		}

		public void AddInitCallback(Action callback) {
			if (Loaded) {
				callback();
				return;
			}

			// Queued here until LoadingCompleted; once Loaded is set, callers take the immediate
			// branch above instead.
			loadingCallback += callback;
		}

		public void Destroy() => allServices.ForEach(s => s.OnDestroy());
	}
}
