/*
 * Acts as a shared hub where views and controllers exchange UI state and requests without
 * referencing each other. The ReactiveProperty members hold current values such as the active
 * decision popup, overlay camera, main canvas and time scale, so late subscribers can still read
 * them. The Subject members only relay events: one side calls OnNext and whoever is subscribed at
 * that moment reacts, with nothing stored for later listeners.
 */
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Controller;
using Rendania.Model.Configs;
using Rendania.Model.Flow;
using Rendania.View;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Rendania.Services
{
    public class BlackboardService : Service, IBlackboardService {

        public ReactiveProperty<DecisionPopup> DecisionPopup { get; } = new();
        public ReactiveProperty<Camera> OverlayCamera { get; } = new();
        public ReactiveProperty<Canvas> MainCanvas { get; } = new();
        /// <summary>
        /// Seeded from Time.timeScale when the service is constructed, so it starts at the engine's
        /// scale at that moment rather than at a fixed 1.
        /// </summary>
        public ReactiveProperty<float> GlobalTimeScale { get; } = new(Time.timeScale);

        /// <summary>
        /// A Subject keeps no value, so a popup view subscribing after a request was raised misses
        /// that request; the bool payload's meaning is decided by the subscribers.
        /// </summary>
        public Subject<bool> GoalsPopupRequested { get; } = new();
        public Subject<bool> GamesHistoryPopupRequested { get; } = new();
        public Subject<Unit> GoalsPopupClosed { get; } = new();
        public Subject<Unit> MetaRewardsPopupShown { get; } = new();
        public Subject<Unit> MetaRewardsPopupClosed { get; } = new();
        public Subject<Unit> WikiPopupRequested { get; } = new();
        public Subject<Unit> WikiPopupShown { get; } = new();
        public Subject<Unit> WikiPopupClosed { get; } = new();
        public Subject<Unit> ProfilesPopupRequested { get; } = new();
        public Subject<Unit> RoadmapPopupRequested { get; } = new();
        public Subject<LevelUpPopupRequest> LevelUpPopupRequested { get; } = new();
        public Subject<BuildingModel> OnBuildingPreviewRequested { get; } = new();
        public Subject<UserReportCommand> UserReportRequested { get; } = new();
        public Subject<int> OnOrdersHUDRebuild { get; } = new();
        public Subject<Unit> TutorialTooltipClosed { get; } = new();
        public Subject<WikiTopic> WikiTopicRequested { get; } = new();
        public Subject<Unit> UpdatesPopupRequested { get; } = new();
        public Subject<Unit> TwitchOptionsEnabled { get; } = new();
        public Subject<Unit> TwitchOptionsDisabled { get; } = new();
    }
}
