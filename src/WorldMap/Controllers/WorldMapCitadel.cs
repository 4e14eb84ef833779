/*
 * Drives the capital's visuals: a highlight shown while the pointer is over the capital field, and
 * two lights chosen by whether the calendar reports a storm about to come. The lights are set once
 * the map is ready and again at every cycle end. The highlight follows each pointer move event.
 */
using UnityEngine;
using UniRx;

namespace Rendania.WorldMap.Controllers
{
    public class WorldMapCitadel : WorldMB
    {

        [SerializeField] GameObject highlight;
        [SerializeField] GameObject regularLight;
        [SerializeField] GameObject stormLight;


        void Start()
        {
            PrepareForEvents();
            CallWhenMapReady(UpdateLight);
        }


        void PrepareForEvents()
        {
            WorldBlackboardService.OnPointerMovedOnField.Subscribe(CheckForHighlight).AddTo(this);
            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.CycleEnded)
                .Subscribe(_ => UpdateLight())
                .AddTo(this);
        }


        void CheckForHighlight(Vector3Int field)
        {
            // The bounds check comes first, so IsCapital is only asked about coordinates inside
            // the map.
            highlight.SetActive(false
                || WorldMapService.InBounds(field)
                    && WorldMapService.IsCapital(field));
        }


        void UpdateLight()
        {
            var isStormIncoming = WorldCalendarService.IsStormAboutToCome();
            // Exactly one of the two lights is active at any time.
            regularLight.SetActive(!isStormIncoming);
            stormLight.SetActive(isStormIncoming);
        }


        void EditorSetUp()
        {
            EnsureComponent(highlight, out highlight, "Highlight", 0);
            EnsureComponent(regularLight, out regularLight, "RegularLight", 0);
            EnsureComponent(stormLight, out stormLight, "StormLight", 0);
        }
    }
}
