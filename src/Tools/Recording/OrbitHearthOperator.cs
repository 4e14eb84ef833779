/*
 * Camera operator that moves the camera target once to the selected building's center, or
 * otherwise to a hearth, then plays a random animation that ends the shot.
 */
using System.Linq;
using Rendania.Buildings;
using Rendania.Buildings.UI;
using UnityEngine;

namespace Rendania.Tools.Recording
{
    public class OrbitHearthOperator : CameraOperator
    {
        public override RecordingTarget Target => RecordingTarget.Building;

        public bool mainHearthOnly = true;

        protected override void OnShoot() {
            MoveTargetTo(GetTarget());
            PlayRandomAnimation();
        }

        protected override void OnCut() { }

        private Vector3 GetTarget() {
            if (BuildingPanel.currentBuilding != null) {
                return BuildingPanel.currentBuilding.Center;
            }

            if (mainHearthOnly) {
                // Takes the first hearth in the service's enumeration order; otherwise any hearth
                // is chosen at random.
                return BuildingsService.Hearths.Values.First().Center;
            }

            return BuildingsService.Hearths.Values.ToArray().RandomElement().Center;
        }

        public override bool CanShoot() {
            return BuildingsService.Hearths.Values.Count > 0;
        }
    }
}
