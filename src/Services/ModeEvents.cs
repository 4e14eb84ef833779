/*
 * Bundles the mode-change signal with one boolean reactive flag per view mode. ModeService owns
 * it, passes it to IdleMode, and exposes each flag read-only.
 */
using UniRx;

namespace Rendania.Services
{
    public class ModeEvents
    {
        public readonly Subject<Unit> onModeChange = new();

        public readonly ReactiveProperty<bool> idle = new();
        public readonly ReactiveProperty<bool> fireMode = new();
        public readonly ReactiveProperty<bool> raceMode = new();
        public readonly ReactiveProperty<bool> harvestMode = new();
        public readonly ReactiveProperty<bool> buildingConstructionMode = new();
        public readonly ReactiveProperty<bool> buildingMovingMode = new();
        public readonly ReactiveProperty<bool> buildingDestructionMode = new();
    }
}
