/*
 * Keeps the Corsair state keys in step with the current season and forwards two gameplay moments
 * as one-off events. When the game is ready and on every season change, it clears the previous
 * season's profile keys from the biome and sets the current season's. Revealing a glade and
 * corrupting a hearth each send a fixed event key. When scene loading starts, the current season's
 * keys are cleared.
 */
using Cysharp.Threading.Tasks.Linq;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.WorldMap;
using UniRx;
using UnityEngine.Assertions;

namespace Rendania.Controller.Corsair
{
    public class CorsairGameController : GameMB
    {
        /// <summary>
        /// Event keys exposed as public fields so they can be changed per scene.
        /// </summary>
        public string gladeOpenedKey = "SDKL_SplashGrey";
        public string hearthCorruptedKey = "SDKL_PulseTeal";

        private void Start()
        {
            CallWhenGameReady(SetUp);
        }

        private void SetUp()
        {
            AdjustToSeason();
            PrepareForEvents();
        }

        private void AdjustToSeason()
        {
            // Clears the keys of the season before the current one, then sets the current one's.
            // On a normal season change this swaps the old profile for the new one; at setup it
            // also clears the prior season's keys.
            MB.CorsairService.ClearState(GetKeysForSeason(CalendarService.Season.GetPrev()));
            MB.CorsairService.SetState(GetKeysForSeason(CalendarService.Season));
        }

        private void ResetState()
        {
            // Only the current season's keys are cleared here, since AdjustToSeason leaves no
            // other season's keys set.
            MB.CorsairService.ClearState(GetKeysForSeason(CalendarService.Season));
        }

        private void PrepareForEvents()
        {
            CalendarService.OnSeasonChanged.Subscribe(AdjustToSeason).AddTo(this);
            GameBlackboardService.OnHearthCorrupted.Subscribe(OnHearthCorrupted).AddTo(this);
            GladesService.OnGladeRevealed.Subscribe(OnGladeRevealed).AddTo(this);
            MB.Controller.OnSceneLoadingStarted.Subscribe(ResetState).AddTo(this);
        }

        private void OnGladeRevealed()
        {
            MB.CorsairService.SetEvent(gladeOpenedKey);
        }

        private void OnHearthCorrupted()
        {
            MB.CorsairService.SetEvent(hearthCorruptedKey);
        }

        private string[] GetKeysForSeason(Season season)
        {
            switch (season)
            {
                case Season.Drizzle:
                    return Biome.corsairDrizzleProfiles;
                case Season.Clearance:
                    return Biome.corsairClearanceProfiles;
                case Season.Storm:
                    return Biome.corsairStormProfiles;
                default:
                    // A season without a profile list in the switch throws instead of returning no
                    // keys.
                    throw new System.NotImplementedException(season.ToString());
            }
        }
    }
}
