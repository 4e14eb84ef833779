/*
 * Camera operator that moves the camera target once, at shot start, to a villager's position and
 * plays a random animation; unlike the follow operator, the target does not track the villager
 * afterwards.
 */
using System.Linq;
using Rendania.Characters.UI;
using UnityEngine;

namespace Rendania.Tools.Recording
{
    public class OrbitRandomVillagerOperator : CameraOperator
    {
        public override RecordingTarget Target => RecordingTarget.Villager;

        [SerializeField] private bool includeIdle;

        protected override void OnShoot() {
            MoveTargetTo(GetVillagerToRecord());
            PlayRandomAnimation();
        }

        protected override void OnCut() { }

        private Vector3 GetVillagerToRecord() {
            // The panel's villager comes first; if anything in the lookup throws, a villager from
            // the whole list is used, ignoring the idle filter.
            try {
                if (VillagerPanel.current != null) {
                    return VillagerPanel.current.transform.position;
                }

                return GetRandom();
            } catch {
                return VillagersService.Villagers.Values.ToArray().RandomElement().transform.position;
            }
        }

        private Vector3 GetRandom() {
            return VillagersService.Villagers.Values.Where(v => includeIdle || !v.IsReadyForTasks()).ToArray().RandomElement().Position;
        }

        public override bool CanShoot() {
            return VillagersService.Villagers.Values.Count(v => includeIdle || !v.IsReadyForTasks()) > 0;
        }
    }
}
