/*
 * On each glade reveal, spawns every relic listed on the glade as a completed building at its
 * stored field and rotation, with the model looked up by name. When the map grid rejects a
 * placement, the relic is not built; a warning is logged and the relic's state is marked blocked.
 */
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.State;
using UniRx;
using UnityEngine;

namespace Rendania.Glades.Controller
{
    /// <summary>
    /// Puts relics into revealed glades.
    /// </summary>
    public class GladesRelicsController : GameMB
    {
        private void Start()
        {
            GladesService.OnGladeRevealed
                .Subscribe(OnGladeRevealed)
                .AddTo(this);
        }

        private void OnGladeRevealed(GladeState glade)
        {
            foreach (var gladeRelic in glade.relics)
                CreateRelic(gladeRelic, Settings.GetRelic(gladeRelic.name));
        }

        private void CreateRelic(GladeObjectState gladeRelic, RelicModel relic)
        {
            if (!CanPlace(relic, gladeRelic.field, gladeRelic.rotation))
            {
                Log.Warning($"Can't place {relic.Name} on {gladeRelic.field} with rotation {gladeRelic.rotation}!");
                // The flag is written into the glade's relic state, so the failed placement stays
                // recorded there.
                gladeRelic.blocked = true;
                return;
            }

            new BuildingCreator().CreateCompletedBuilding(relic, gladeRelic.field, gladeRelic.rotation);
        }

        /// <summary>
        /// The relic's model, field and rotation are passed straight to the map grid check.
        /// </summary>
        private bool CanPlace(RelicModel model, Vector2Int field, int rotation)
        {
            return MapService.CanPlaceOnGrid(model, field, rotation);
        }
    }
}
