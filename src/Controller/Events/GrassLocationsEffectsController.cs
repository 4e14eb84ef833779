/*
 * Marks hidden grass glades in the world as requests for them arrive. Once the game is ready, it
 * groups the map's grass fields into connected patches, keeps one middle field per patch,
 * subscribes to location requests and glade reveals, and handles any pending request count. For
 * each pending unit, it adds the unrevealed glade patch nearest the main hearth to the revealed
 * locations list. It then rebuilds markers for every revealed location that is still a glade. The
 * revealed list and the pending count live in StateService.Effects and are shared with the rest of
 * the game.
 */
using System.Linq;
using Rendania.Model.State;
using UniRx;
using UnityEngine;
using System.Collections.Generic;
using Rendania.Model;
using Rendania.View;

namespace Rendania.Controller.Events
{
    public class GrassLocationsEffectsController : GameMB
    {
        private List<Vector2Int> Locations =>
            StateService.Effects.revealedGrassLocations;

        private int ToShowAmount
        {
            get => StateService.Effects.requestedGrassLocation;
            set => StateService.Effects.requestedGrassLocation = value;
        }

        private void Start()
        {
            CallWhenGameReady(SetUp);
        }

        private void SetUp()
        {
            FindAllHiddenGlades();

            PrepareForEvents();

            CheckForNewLocations();
        }

        /// <summary>
        /// A flood fill: each grass field not yet visited starts a new patch, and
        /// AddFieldsRecursive collects every grass field reachable from it through
        /// Constants.Directions. The shared checkedFields set puts each field into exactly one
        /// patch. Recursion depth grows with patch size.
        /// </summary>
        private void FindAllHiddenGlades()
        {
            HashSet<Vector2Int> checkedFields = new();
            List<List<Vector2Int>> landPatches = new();
            foreach (Field field in MapService.Fields.objects)
            {
                if (field.Type == FieldType.Grass
                    && !checkedFields.Contains(field.Pos))
                {
                    List<Vector2Int> list = new();
                    landPatches.Add(list);
                    AddFieldsRecursive(field.Pos, list, checkedFields);
                }
            }

            hiddenLandPatches =
                landPatches.Select(GladesService.GetFieldInTheMiddle)
                    .ToList();
        }

        private void AddFieldsRecursive(Vector2Int pos,
            List<Vector2Int> list,
            HashSet<Vector2Int> checkedFields)
        {
            // The field is marked before its neighbours are visited, so a neighbour pointing back
            // does not recurse into it again.
            checkedFields.Add(pos);
            list.Add(pos);
            foreach (Vector2Int direction in Constants.Directions)
            {
                if (ShouldAdd(pos + direction, checkedFields))
                {
                    AddFieldsRecursive(pos + direction, list, checkedFields);
                }
            }
        }

        private bool ShouldAdd(Vector2Int toCheck,
            HashSet<Vector2Int> checkedFields)
        {
            return IsGrass(toCheck) && !checkedFields.Contains(toCheck);
        }

        private bool IsGrass(Vector2Int toCheck)
        {
            // The bounds check comes first, so GetField is never asked for a position off the map.
            return MapService.InBounds(toCheck)
                && MapService.GetField(toCheck).Type == FieldType.Grass;
        }

        private void SetUpIndicators()
        {
            int location = 0;
            foreach (Vector2Int grass in Locations)
            {
                if (GladesService.IsGlade(grass))
                {
                    // Indicators are reused by index, and only locations that are still glades get
                    // one. Location ends as the count shown, and HideRest hides every indicator
                    // from that index on.
                    this.GetOrCreate(indicators, location++).Show(grass);
                }
            }

            this.HideRest(indicators, location);
        }

        private void PrepareForEvents()
        {
            EffectsService.OnGrassLocationRequested
                .Subscribe(_ => CheckForNewLocations())
                .AddTo(this);
            // Indicators are rebuilt only when the revealed glade contains one of the shown
            // locations.
            GladesService.OnGladeRevealed
                .Where(IsShown)
                .Subscribe(_ => SetUpIndicators())
                .AddTo(this);
        }

        private void CheckForNewLocations()
        {
            // The count is copied first because ToShowAmount drops inside the loop. If no
            // candidate is found, the loop stops and the remainder stays pending. For example,
            // with 3 pending and 1 candidate, one location is added and 2 remain for a later
            // request.
            int amountToShow = ToShowAmount;
            for (int i = 0; i < amountToShow; i++)
            {
                Vector2Int best = FindBestPosition();
                if (best == Constants.Vector2IntNone)
                {
                    break;
                }

                Locations.Add(best);
                ToShowAmount--;
            }

            SetUpIndicators();
        }

        /// <summary>
        /// Picks the nearest patch middle, by Euclidean distance from the main hearth's grid
        /// center, that is not already shown and is still a glade. Ties keep the earlier patch. It
        /// returns Vector2IntNone when none qualify.
        /// </summary>
        private Vector2Int FindBestPosition()
        {
            Vector2Int grass =
                BuildingsService.GetMainHearth().Center.ToGrid();

            Vector2Int best = Constants.Vector2IntNone;
            float dist = float.MaxValue;
            foreach (Vector2Int field in hiddenLandPatches)
            {
                if (!Locations.Contains(field)
                    && GladesService.IsGlade(field)
                    && Vector2Int.Distance(field, grass) < dist)
                {
                    best = field;
                    dist = Vector2Int.Distance(field, grass);
                }
            }

            return best;
        }

        private bool IsShown(GladeState glade)
        {
            return glade.fields.Any(Locations.Contains);
        }

        private void EditorSetUp()
        {
            this.EnsureArray(indicators, out indicators);
        }

        [SerializeField] private List<WorldSpaceMarker> indicators;

        private List<Vector2Int> hiddenLandPatches = new();
    }
}
