/*
 * Tracks which interaction mode the game is in: there is one read-only reactive flag per mode and
 * a stream fired on any mode change. The flags have no setters, so callers change modes only by
 * reporting UI events through the methods below. It also implements IBackable.
 */
using System;
using UniRx;

namespace Rendania.Services
{
    public interface IModeService : IGameService, IService, IBackable
    {
        IObservable<Unit> OnModeChange { get; }
        IReadOnlyReactiveProperty<bool> Idle { get; }
        IReadOnlyReactiveProperty<bool> FireMode { get; }
        IReadOnlyReactiveProperty<bool> RaceMode { get; }
        IReadOnlyReactiveProperty<bool> HarvestMode { get; }
        IReadOnlyReactiveProperty<bool> BuildingConstructionMode { get; }
        IReadOnlyReactiveProperty<bool> BuildingMovingMode { get; }
        IReadOnlyReactiveProperty<bool> BuildingDestructionMode { get; }
        
        /// <summary>
        /// Each method reports an event, such as a click, a shown panel or a started construction,
        /// rather than naming a target mode.
        /// </summary>
        void RaceButtonClicked();
        void FireButtonClicked();
        void BuildingPanelShown();
        void ConstructionCategoryClicked();
        void ConstructionStarted();
        void ConstructionCompleted();
        void MoveBuildingButtonClicked();
        void BuildingDestructionButtonClicked();
        void MonitorAlertClicked();
        void HarvestSlotSelected();
        void HarvestSlotUnselected();
        void SleepButtonClicked();
    }
}
