/*
 * Camera operator that places the camera target at the selected building's center, or else at a
 * random building that is neither a road nor a farm field, and then plays a random animation that
 * ends the shot.
 */
using System.Linq;
using Rendania.Buildings;
using Rendania.Buildings.UI;
using UnityEngine;

namespace Rendania.Tools.Recording
{
    public class OrbitRandomBuildingOperator : CameraOperator
    {
        public override RecordingTarget Target => RecordingTarget.Building;

        protected override void OnShoot() {
            MoveTargetTo(GetBuildingToRecord());
            PlayRandomAnimation();
        }

        protected override void OnCut() { }

        private Vector3 GetBuildingToRecord() {
            // A selected building is used whatever its type; the road and farm field filter
            // applies only to random picks.
            if (BuildingPanel.currentBuilding != null) {
                return BuildingPanel.currentBuilding.Center;
            }

            return GetRandom();
        }

        private Vector3 GetRandom() {
            return BuildingsService.Buildings.Values.Where(IsCorrectType).RandomElement().Center;
        }

        private bool IsCorrectType(Building building) {
            if (building is Road) {
                return false;
            }

            if (building is Farmfield) {
                return false;
            }

            return true;
        }

        public override bool CanShoot() {
            return BuildingsService.Buildings.Values.Any(IsCorrectType);
        }
    }
}
