/*
 * Console commands, each of which writes one flag in the shared DebugModes state. The flag
 * properties have setters only, so the console can switch a mode on or off but cannot read it
 * back. DebugeMode uses the same setters for two flags and then starts a full unlock.
 */
using System.Security.Authentication;
using Rendania.Services;
using JetBrains.Annotations;
using QFSW.QC;
using UnityEngine;

namespace Rendania.Tools.Runtime
{
    public class DebugModesRuntimeTools : Serviceable
    {
        /// <summary>
        /// Write-only: assigning a value through the console sets the matching DebugModes flag, and
        /// no getter is exposed.
        /// </summary>
        [Command("debug.modes.natural-resources")]
        public static bool NaturalResources
        {
            set => DebugModes.NaturalResources = value;
        }

        [Command("debug.modes.construction")]
        public static bool Construction
        {
            set => DebugModes.Construction = value;
        }

        [Command("debug.modes.orders")]
        public static bool Orders
        {
            set => DebugModes.Orders = value;
        }

        [Command("debug.modes.relics")]
        public static bool Relics
        {
            set => DebugModes.Relics = value;
        }

        [Command("debug.modes.goals")]
        public static bool Goals
        {
            set => DebugModes.Goals = value;
        }

        [Command("debug.modes.seasons")]
        public static bool Seasons
        {
            set => DebugModes.Seasons = value;
        }

        [Command("debug.modes.cornerstones")]
        public static bool Cornerstones
        {
            set => DebugModes.Cornerstones = value;
        }

        [Command("debug.modes.daily")]
        public static bool Daily
        {
            set => DebugModes.Daily = value;
        }

        [Command("debug.modes.map")]
        public static bool WorldMap
        {
            set => DebugModes.WorldMap = value;
        }

        /// <summary>
        /// Turns on the natural-resources and construction flags, then runs
        /// UnlockEverything(false). That call also unlocks buildings in the current game when a
        /// GameController exists.
        /// </summary>
        [Command("debug.modes.debugeMode")]
        public static void DebugeMode()
        {
            // Goes through the property setters, so the effect is the same as the
            // debug.modes.natural-resources and debug.modes.construction commands.
            NaturalResources = true;
            Construction = true;
            MetaRuntimeTools.UnlockEverything(false);
        }

        [Command("debug.modes.io-exception")]
        public static bool IOException
        {
            set => DebugModes.IOException = value;
        }

        [Command("debug.modes.twitchchat-problems")]
        public static bool TwitchChatProblems
        {
            set => DebugModes.TwitchChatProblems = value;
        }
    }
}
