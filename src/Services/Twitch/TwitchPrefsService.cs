/*
 * Holds the streamer's Twitch settings as reactive properties, backed by one TwitchPrefs object
 * stored as JSON under Prefs.TwitchPrefs. OnLoading reads the stored object, or builds fresh
 * defaults when none is stored, and copies every field into its property. Edits to the properties
 * live only in memory until Save copies them back into the object and writes the JSON. Reset swaps
 * in fresh defaults, pushes them to the properties and fires OnPrefsReset, without writing
 * anything to storage.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model.Configs;
using Rendania.Model.Twitch;
using UniRx;
using UnityEngine;

namespace Rendania.Services.Twitch
{
    public class TwitchPrefsService : Service, ITwitchPrefsService
    {
        /// <summary>
        /// Fires after Reset has already updated every property.
        /// </summary>
        public Subject<Unit> OnPrefsReset { get; } = new Subject<Unit>();

        /// <summary>
        /// The initial values given here are overwritten by SetUpProperties during loading; the
        /// real defaults live in TwitchPrefs.
        /// </summary>
        public ReactiveProperty<bool> AutoLogin { get; } = new ReactiveProperty<bool>(false);

        public ReactiveProperty<bool> ChannelPointsVotingEnabled { get; } = new ReactiveProperty<bool>(false);
        public ReactiveProperty<int> ChannelPointPerVote { get; } = new ReactiveProperty<int>(0);
        public ReactiveProperty<int> PollsSecDuration { get; } = new ReactiveProperty<int>(0);

        public ReactiveProperty<TwitchPollMode> CornerstonesPollMode { get; } =
            new ReactiveProperty<TwitchPollMode>();

        public ReactiveProperty<TwitchPollMode> BlueprintsPollMode { get; } = new ReactiveProperty<TwitchPollMode>();
        public ReactiveProperty<TwitchPollMode> OrdersPollMode { get; } = new ReactiveProperty<TwitchPollMode>();
        public ReactiveProperty<TwitchPollMode> NewcomersPollMode { get; } = new ReactiveProperty<TwitchPollMode>();
        public ReactiveProperty<TwitchPollMode> CaravanPollMode { get; } = new ReactiveProperty<TwitchPollMode>();

        public ReactiveProperty<bool> ChatGameEnabled { get; } = new ReactiveProperty<bool>(false);
        public ReactiveProperty<bool> ForestFactionEnabled { get; } = new ReactiveProperty<bool>(false);
        public ReactiveProperty<bool> TownFactionEnabled { get; } = new ReactiveProperty<bool>(false);
        public ReactiveProperty<bool> LocalizeChatCommands { get; } = new ReactiveProperty<bool>(false);
        public ReactiveProperty<int> ChatActorCooldownOnDeath { get; } = new ReactiveProperty<int>(0);
        public ReactiveProperty<int> ChatActionCooldown { get; } = new ReactiveProperty<int>(0);

        TwitchConfig Config => Settings.twitchConfig;

        TwitchPrefs prefs;

        protected override UniTask OnLoading()
        {
            prefs = LoadPrefs();
            SetUpProperties();

            return base.OnLoading();
        }

        private TwitchPrefs LoadPrefs()
        {
            if (!PrefsService.HasKey(Prefs.TwitchPrefs))
            {
                return PrepareNewPrefs(new TwitchPrefs());
            }

            // Stored prefs are used as they are; the debug overrides in PrepareNewPrefs apply only
            // to newly created prefs.
            return JSON.FromJson<TwitchPrefs>(PrefsService.GetString(Prefs.TwitchPrefs));
        }

        public void Save()
        {
            SaveProperties();
            PrefsService.SetString(Prefs.TwitchPrefs, JSON.ToJson(prefs));
        }

        /// <summary>
        /// Storage keeps the old JSON until Save is called. Subscribers to the properties see the
        /// new values before OnPrefsReset fires.
        /// </summary>
        public void Reset()
        {
            prefs = PrepareNewPrefs(new TwitchPrefs());
            SetUpProperties();
            OnPrefsReset.OnNext(Unit.Default);
        }

        /// <summary>
        /// Outside debug mode the class defaults stand. In debug mode three fields come from config
        /// instead; for example, PollsSecDuration takes Config.minPollDuration in place of 60.
        /// </summary>
        private TwitchPrefs PrepareNewPrefs(TwitchPrefs prefs)
        {
            if (!IsDebugMode)
            {
                return prefs;
            }

            prefs.PollsSecDuration = Config.minPollDuration;
            prefs.ChatActorCooldownOnDeath = Config.ChatActorCooldownOnDeathDefault;
            prefs.ChatActionCooldown = Config.ChatActionCooldownDefault;

            return prefs;
        }

        /// <summary>
        /// Must cover the same fields as SaveProperties. A setting added to only one of the two is
        /// either never shown or never saved.
        /// </summary>
        private void SetUpProperties()
        {
            AutoLogin.Value = prefs.AutoLogin;
            ChannelPointsVotingEnabled.Value = prefs.ChannelPointsVotingEnabled;
            ChannelPointPerVote.Value = prefs.ChannelPointPerVote;
            PollsSecDuration.Value = prefs.PollsSecDuration;
            CornerstonesPollMode.Value = prefs.CornerstonesPollMode;
            BlueprintsPollMode.Value = prefs.BlueprintsPollMode;
            OrdersPollMode.Value = prefs.OrdersPollMode;
            NewcomersPollMode.Value = prefs.NewcomersPollMode;
            CaravanPollMode.Value = prefs.CaravanPollMode;
            ChatGameEnabled.Value = prefs.ChatGameEnabled;
            ForestFactionEnabled.Value = prefs.ForestFactionEnabled;
            TownFactionEnabled.Value = prefs.TownFactionEnabled;
            LocalizeChatCommands.Value = prefs.LocalizeChatCommands;
            ChatActorCooldownOnDeath.Value = prefs.ChatActorCooldownOnDeath;
            ChatActionCooldown.Value = prefs.ChatActionCooldown;
        }

        private void SaveProperties()
        {
            prefs.AutoLogin = AutoLogin.Value;
            prefs.ChannelPointsVotingEnabled = ChannelPointsVotingEnabled.Value;
            prefs.ChannelPointPerVote = ChannelPointPerVote.Value;
            prefs.PollsSecDuration = PollsSecDuration.Value;
            prefs.CornerstonesPollMode = CornerstonesPollMode.Value;
            prefs.BlueprintsPollMode = BlueprintsPollMode.Value;
            prefs.OrdersPollMode = OrdersPollMode.Value;
            prefs.NewcomersPollMode = NewcomersPollMode.Value;
            prefs.CaravanPollMode = CaravanPollMode.Value;
            prefs.ChatGameEnabled = ChatGameEnabled.Value;
            prefs.ForestFactionEnabled = ForestFactionEnabled.Value;
            prefs.TownFactionEnabled = TownFactionEnabled.Value;
            prefs.LocalizeChatCommands = LocalizeChatCommands.Value;
            prefs.ChatActorCooldownOnDeath = ChatActorCooldownOnDeath.Value;
            prefs.ChatActionCooldown = ChatActionCooldown.Value;
        }

        public bool IsFactionActive(TwitchFactionModel faction)
        {
            return GetEnabledPropertyFor(faction).Value;
        }

        /// <summary>
        /// Only the configured forest faction maps to ForestFactionEnabled; every other faction
        /// uses TownFactionEnabled.
        /// </summary>
        public ReactiveProperty<bool> GetEnabledPropertyFor(TwitchFactionModel faction)
        {
            return faction == Settings.twitchConfig.forestFaction
                ? ForestFactionEnabled
                : TownFactionEnabled;
        }

        /// <summary>
        /// The stored form of the settings. Its field initializers are the defaults for fresh prefs
        /// outside debug mode.
        /// </summary>
        public class TwitchPrefs
        {
            public bool AutoLogin = true;
            public bool ChannelPointsVotingEnabled = true;
            public int ChannelPointPerVote = 200;
            public int PollsSecDuration = 60;
            public TwitchPollMode CornerstonesPollMode = TwitchPollMode.Button;
            public TwitchPollMode BlueprintsPollMode = TwitchPollMode.Button;
            public TwitchPollMode OrdersPollMode = TwitchPollMode.Button;
            public TwitchPollMode NewcomersPollMode = TwitchPollMode.Button;
            public TwitchPollMode CaravanPollMode = TwitchPollMode.Button;
            public bool ChatGameEnabled = true;
            public bool ForestFactionEnabled = true;
            public bool TownFactionEnabled = true;
            public bool LocalizeChatCommands = true;
            public int ChatActorCooldownOnDeath = 60;
            public int ChatActionCooldown = 20;
        }
    }
}
