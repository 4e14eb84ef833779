/*
 * Drives a GoalsHUD on the world map. It refreshes the goal slots once a cycle has ended, and it
 * hides its panel while a field preview is open and shows it again when the preview closes.
 */
using DG.Tweening;
using Rendania.Services.World;
using Rendania.WorldMap;
using UniRx;
using UnityEngine;

namespace Rendania.View.HUD.Goals
{
    public class WorldGoalsHUD : WorldMB
    {
        [SerializeField] GoalsHUD hud;
        [SerializeField] AnimatedPanel panel;

        private void Start()
        {
            WorldBlackboardService.OnCycleEndPhase.Where(phase => phase == CycleEndPhase.CycleEnded)
                .Subscribe(_ => UpdateSlots()).AddTo(this);
            WorldBlackboardService.OnFieldPreviewShown.Subscribe(_ => panel.Hide()).AddTo(this);
            WorldBlackboardService.OnFieldPreviewClosed.Subscribe(_ => panel.Show()).AddTo(this);
        }

        void UpdateSlots()
        {
            // The refresh is scheduled through a zero-frame timer rather than called directly.
            MB.RXService.TimerFrame(0).Subscribe(_ => hud.UpdateSlots()).AddTo(this);
        }
        
        void EditorSetUp()
        {
            this.EnsureComponent(hud, out hud);
            this.EnsureComponent(panel, out panel);
        }
    }
}
