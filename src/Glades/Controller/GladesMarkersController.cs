/*
 * Once the game is ready, sets up one pooled marker per glade with its danger level and hides the
 * unused markers. It then syncs transforms so that physics queries see the new marker positions at
 * once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Glades.Controller
{
    public class GladesMarkersController : GameMB
    {
        [SerializeField] private List<GladeMarker> markers;
        
        private void Start()
        {
            CallWhenGameReady(SetUpMarkers);
        }

        private void SetUpMarkers()
        {
            var i = 0;
            foreach (var glade in GladesService.Glades)
                GetOrCreate(markers, i++).SetUp(glade, GladesService.GetDangerLevel(glade));

            HideRest(markers, i);
            
            Physics.SyncTransforms();
        }

        private void EditorSetUp()
        {
            EnsureArray(markers, out markers);
        }
    }
}
