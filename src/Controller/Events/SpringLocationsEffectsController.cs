/*
 * Keeps a list of revealed spring locations in effect state and marks them in the world. A pending
 * request count, also kept in state, is consumed at game ready and on each request event. Each
 * unit of that count appends the unlisted spring closest to the main hearth whose field passes
 * GladesService.IsGlade. After any change, and whenever a revealed glade contains a listed
 * location, markers are reassigned in list order to the locations that still pass IsGlade, and the
 * leftover markers are hidden.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using Rendania.MapObjects;
using Rendania.Model.State;

namespace Rendania.Controller.Events {
public class SpringLocationsEffectsController : GameMB {

    [SerializeField] List<WorldSpaceMarker> indicators;

    List<Vector2Int> Locations => StateService.Effects.revealedSpringsLocations;

    /// <summary>
    /// The count is persisted in state, so requests saved before a load are still served by the
    /// CheckForNewLocations call in SetUp.
    /// </summary>
    int ToShowAmount {
        get => StateService.Effects.requestedSpringsLocation;
        set => StateService.Effects.requestedSpringsLocation = value;
    }

    void Start() {
        CallWhenGameReady(SetUp);
    }

    void SetUp() {
        PrepareForEvents();

        CheckForNewLocations();
    }

    void SetUpIndicators() {
        int i = 0;

        foreach ( var location in Locations ) {
            if ( GladesService.IsGlade(location) ) {
                // i only advances for locations that are shown, so markers fill slots 0 to n-1
                // without gaps and HideRest hides everything from slot n on.
                this.GetOrCreate(indicators, i++).Show(location);
            }
        }

        this.HideRest(indicators, i);
    }

    void PrepareForEvents() {
        EffectsService.OnSpringsLocationRequested
            .Subscribe(CheckForNewLocations)
            .AddTo(this);

        GladesService.OnGladeRevealed
            .Where(IsShown)
            .Subscribe(SetUpIndicators)
            .AddTo(this);
    }

    void CheckForNewLocations() {
        // The count is copied before the loop because the loop decrements the property. For
        // example, with 3 requested and 2 eligible springs, two are added and 1 stays pending.
        int toShow = ToShowAmount;
        for ( int i = 0; i < toShow; i++ ) {
            Vector2Int newPos = FindBestPosition();
            if ( newPos == Constants.Vector2IntNone ) {
                // When no spring is left, the unmet remainder stays in ToShowAmount and
                // the markers are still set up for the locations found so far.
                break;
            }

            Locations.Add(newPos);
            ToShowAmount--;
        }
        SetUpIndicators();
    }

    Vector2Int FindBestPosition() {
        // Distance is measured between grid positions. Because the comparison is a strict "<", a
        // tie keeps the spring that came first in enumeration.
        var hearthPos = BuildingsService.GetMainHearth().Center.ToGrid();
        var best = Constants.Vector2IntNone;
        var bestDist = float.MaxValue;

        foreach ( var spring in SpringsService.Springs.Values ) {
            var pos = spring.Center.ToGrid();
            if ( Locations.Contains(pos) || !GladesService.IsGlade(pos) ) {
                continue;
            }

            float dist = Vector2Int.Distance(pos, hearthPos);
            if ( dist < bestDist ) {
                best = pos;
                bestDist = dist;
            }
        }

        return best;
    }

    bool IsShown(GladeState glade) {
        // True when any field of the revealed glade is already in the list.
        return glade.fields.Any(f => Locations.Contains(f));
    }

    void EditorSetUp() {
        this.EnsureArray(indicators, out indicators);
    }

}
}
