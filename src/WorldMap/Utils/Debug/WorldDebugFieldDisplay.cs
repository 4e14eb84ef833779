/*
 * Debug label that, in debug mode only, shows the field under the pointer. It displays the field's
 * cubic coordinates, its distance to the map center and the display name of its minimum
 * difficulty. Its visibility follows DebugModes.WorldMap and is rechecked on every update.
 */
using TMPro;
using UniRx;
using UnityEngine;

namespace Rendania.WorldMap.Utils.Debug
{
    public class WorldDebugFieldDisplay : WorldMB
    {
        [Header("Refs")]
        [SerializeField]
        private TMP_Text text;


        private void Start()
        {
            if (!IsDebugMode) return;

            SetUpUpdate(SelfUpdate);
            PrepareForEvents();
        }

        private void PrepareForEvents()
        {
            WorldBlackboardService.OnPointerMovedOnField
                .Subscribe(UpdateText)
                .AddTo(this);
        }

        private void SelfUpdate()
        {
            text.SetActive(DebugModes.WorldMap);
        }

        private void UpdateText(Vector3Int field)
        {
            text.text = GetFieldText(field);
        }

        private static string GetFieldText(Vector3Int field)
        {
            // Out-of-bounds fields return null before any field lookup is attempted, and that null
            // is assigned as the label text.
            if (!WorldMapService.InBounds(field)) return null;

            return $"{field} ({field.CubicDistanceToCenter()}) {WorldMapService.GetMinDifficultyFor(WorldMapService.GetField(field)).GetDisplayName()}";
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(text, out text, "Text");
            text.SetActive(false);
        }
    }
}
