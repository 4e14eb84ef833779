/*
 * Drives the extractor visuals: it shows the spring overlay while placing and tints the pump's
 * water mesh with the spring's water material.
 */
using Rendania.Model;
using Rendania.View;
using UnityEngine;

namespace Rendania.Buildings
{
    public class ExtractorView : ProductionBuildingView
    {
        [SerializeField] private ExtractorPlanOverlay planOverlay;
        [SerializeField] private MeshRenderer waterMesh;

        public void ShowPlacingStarted(Extractor extractor)
        {
            planOverlay.Show(extractor);
        }

        /// <summary>
        /// Placement is finished once the water type is known, so the material is applied and the
        /// overlay is hidden together.
        /// </summary>
        public void ShowPlaced(WaterModel model)
        {
            ShowWater(model);
            planOverlay.Hide();
        }

        public void ShowWater(WaterModel model)
        {
            waterMesh.sharedMaterial = model.extractorMaterial;
        }
        
        /// <summary>
        /// The water mesh is looked up by this child path, so renaming that hierarchy breaks the
        /// lookup.
        /// </summary>
        public override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(planOverlay, out planOverlay);
            this.EnsureComponent(waterMesh, out waterMesh, "ToRotate/Content/Water Extractor/Water Extractor Pump");
        }
    }
}
