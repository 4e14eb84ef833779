/*
 * A shared blackboard that lets views and systems exchange objects and signals without holding
 * references to each other. Reactive properties hold shared objects such as the decision popup,
 * overlay camera, main canvas and global time scale. Subjects carry popup requests and shown or
 * closed notices, and some carry a payload such as a building model, report command or wiki topic.
 */
using Rendania.Buildings;
using Rendania.Controller;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.View;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
  public interface IBlackboardService : IService
  {
    /// <summary>
    /// In UniRx a ReactiveProperty replays its current value to each new subscriber, and a Subject
    /// does not, so a late listener misses earlier Subject pushes.
    /// </summary>
    ReactiveProperty<DecisionPopup> DecisionPopup { get; }
    ReactiveProperty<Camera> OverlayCamera { get; }
    ReactiveProperty<Canvas> MainCanvas { get; }
    ReactiveProperty<float> GlobalTimeScale { get; }
    Subject<bool> GoalsPopupRequested { get; }
    Subject<bool> GamesHistoryPopupRequested { get; }
    Subject<Unit> GoalsPopupClosed { get; }
    Subject<Unit> MetaRewardsPopupShown { get; }
    Subject<Unit> MetaRewardsPopupClosed { get; }
    Subject<LevelUpPopupRequest> LevelUpPopupRequested { get; }
    Subject<Unit> WikiPopupRequested { get; }
    Subject<Unit> WikiPopupShown { get; }
    Subject<Unit> WikiPopupClosed { get; }
    Subject<Unit> ProfilesPopupRequested { get; }
    Subject<BuildingModel> OnBuildingPreviewRequested { get; }
    Subject<UserReportCommand> UserReportRequested { get; }
    Subject<int> OnOrdersHUDRebuild { get; }
    Subject<Unit> RoadmapPopupRequested { get; }
    Subject<Unit> TutorialTooltipClosed { get; }
    Subject<WikiTopic> WikiTopicRequested { get; }
    Subject<Unit> UpdatesPopupRequested { get; }
    Subject<Unit> TwitchOptionsEnabled { get; }
    Subject<Unit> TwitchOptionsDisabled { get; }
  }
}
