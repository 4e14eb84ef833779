/*
 * Places a glade's buildings on the map once the glade is revealed. Start subscribes to the reveal
 * stream for as long as this component lives. Each building entry of a revealed glade is looked up
 * by name and created as a completed building at its stored field and rotation.
 */
using Rendania.Buildings;
using Rendania.Model.State;
using UniRx;
using UnityEngine;

namespace Rendania.Glades.Controller
{
    public class GladesBuildingsController : GameMB
    {
        private void Start()
        {
            GameMB.GladesService.OnGladeRevealed.Subscribe(OnGladeRevealed).AddTo(this);
        }

        private void OnGladeRevealed(GladeState glade)
        {
            foreach (var gladeObject in glade.buildings)
            {
                CreateBuilding(gladeObject, MB.Settings.GetBuilding(gladeObject.name));
            }
        }

        private void CreateBuilding(GladeObjectState gladeObject, BuildingModel model)
        {
            // A rejected entry is only logged and skipped, and the glade's later entries are still
            // placed.
            if (!CanPlace(model, gladeObject.field, gladeObject.rotation))
            {
                Log.Warning($"Can't place glade building {model.Name} on {gladeObject.field} with rotation {gladeObject.rotation}!");
                return;
            }

            new BuildingCreator().CreateCompletedBuilding(model, gladeObject.field, gladeObject.rotation);
        }

        private bool CanPlace(BuildingModel model, Vector2Int field, int rotation) =>
            GameMB.MapService.CanPlaceOnGrid(model, field, rotation);
    }
}
