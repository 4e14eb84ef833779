/*
 * Camera operator that keeps the camera target on a villager for the whole shot: OnShoot picks the
 * villager and starts a random animation, and OnUpdate copies the villager's position into the
 * target every frame.
 */
using System.Linq;
using Rendania.Characters.UI;
using UnityEngine;

namespace Rendania.Tools.Recording
{
    public class FollowRandomVillagerOperator : CameraOperator
    {
        public override RecordingTarget Target => RecordingTarget.Villager;

        [SerializeField] private bool includeIdle;

        private Transform toFollow;


        protected override void OnShoot() {
            toFollow = GetVillagerToRecord();
            PlayRandomAnimation();
        }

        protected override void OnCut() { }

        protected override void OnUpdate() {
            // A destroyed villager compares equal to null in Unity, so the target then stays where
            // it was.
            if (toFollow == null) {
                return;
            }

            MoveTargetTo(toFollow.position);
        }

        private Transform GetVillagerToRecord() {
            try {
                if (VillagerPanel.current != null) {
                    return VillagerPanel.current.transform;
                }

                return GetRandom();
            } catch {
                // Any failure above falls back to a villager from the full, unfiltered list.
                return VillagersService.Villagers.Values.ToArray().RandomElement().transform;
            }
        }

        private Transform GetRandom() {
            // Unless includeIdle is set, villagers ready for tasks are left out.
            return VillagersService.Villagers.Values.Where(v => includeIdle || !v.IsReadyForTasks()).ToArray().RandomElement().transform;
        }

        public override bool CanShoot() {
            return TimeScaleService.Scale.Value >= 1 && VillagersService.Villagers.Values.Count(v => includeIdle || !v.IsReadyForTasks()) > 0;
        }
    }
}
