/*
 * Drives the farm visuals: the area sprite, the placement overlay, marks on usable fields and a
 * warning icon when no farmfields are nearby.
 */
using System.Collections.Generic;
using Rendania.View;
using UnityEngine;

namespace Rendania.Buildings
{
    public class FarmView : ProductionBuildingView
    {
        [SerializeField] private SpriteRenderer areaSprite;
        [SerializeField] private FarmPlanOverlay planOverlay;
        [SerializeField] private GameObject noFieldsIcon;

        /// <summary>
        /// The rectangle's y is mapped to world z, and the sprite keeps its current height.
        /// </summary>
        public void ShowArea(Rect areaRect)
        {
            areaSprite.transform.position = new Vector3(areaRect.x, areaSprite.transform.position.y, areaRect.y);
            areaSprite.size = areaRect.size;
            areaSprite.enabled = true;
        }

        public void HideArea()
        {
            areaSprite.enabled = false;
        }
        
        public void ShowPlacingStarted(Farm farm)
        {
            planOverlay.Show(farm);
        }

        public void ShowPlaced()
        {
            planOverlay.Hide();
        }
        
        /// <summary>
        /// The icon should be active exactly when there are no nearby fields. If it is missing or
        /// already in that state, nothing changes, so icons are rebuilt only when the state flips.
        /// </summary>
        public void ShowFieldsStatus(bool hasNearbyFields)
        {
            if(!noFieldsIcon || noFieldsIcon.activeSelf != hasNearbyFields)
            {
                return;
            }
            noFieldsIcon.SetActive(!hasNearbyFields);
            RebuildIcons();
        }

        /// <summary>
        /// Only empty, non-glade fields get marked. Unmarking, in contrast, clears every field in
        /// the list.
        /// </summary>
        public void MarkFields(List<Field> fieldsInArea)
        {
            foreach (var field in fieldsInArea)
            {
                if (GameMB.MapService.IsFieldEmpty(field.X, field.Y) && !GameMB.GladesService.IsGlade(field.Pos))
                {
                    field.Mark();
                }
            }
        }

        public void UnmarkFields(List<Field> fieldsInArea)
        {
            foreach (var field in fieldsInArea)
            {
                 field.UnMark();
            }
        }

        public override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(planOverlay, out planOverlay);
            this.EnsureComponent(areaSprite, out areaSprite, "Area");
            this.EnsureComponent(noFieldsIcon, out noFieldsIcon, "UI/ProblemIcon");
        }
    }
}
