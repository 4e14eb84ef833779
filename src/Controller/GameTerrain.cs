/*
 * Publishes its terrain as the blackboard's active terrain while enabled and clears it on disable,
 * doing nothing when no GameController exists.
 */
using UnityEngine;

namespace Rendania.Controller
{
    public class GameTerrain : GameMB
    {
        [SerializeField]
        Terrain terrain;

        void OnEnable()
        {
            if (GameController == null)
            {
                return;
            }

            Register();
        }

        void OnDisable()
        {
            if (GameController == null)
            {
                return;
            }

            Unregister();
        }

        void Register()
        {
            GameMB.GameBlackboardService.ActiveTerrain.Value = terrain;
        }

        void Unregister()
        {
            // The terrain is cleared only if it is still this one, so disabling this object does
            // not wipe a terrain that another object registered later.
            if (GameMB.GameBlackboardService.ActiveTerrain.Value == terrain)
            {
                GameMB.GameBlackboardService.ActiveTerrain.Value = null;
            }
        }

        void Reset()
        {
            // Reset is Unity's editor callback, and it fills the terrain field.
            this.EnsureComponent(terrain, out terrain);
        }
    }
}
