/*
 * Console access to narration. The Narration property reads and writes DebugModes.Narration.
 * ShowTopic requires the topic to exist in Settings, turns narration on and pushes the topic
 * through NarrationBlackboardService.OnDebugTopicRequested. HandType reads and writes handType in
 * the meta narration state.
 */
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Goals;
using Rendania.Model.Meta;
using Rendania.Services;
using Rendania.Services.Journal;
using Rendania.Services.Twitch;
using Rendania.WorldMap;
using JetBrains.Annotations;
using QFSW.QC;
using UnityEngine;
using UnityEngine.Assertions;

// ReSharper disable Unity.PreferAddressByIdToGraphicsParams

namespace Rendania.Tools.Runtime
{
    public class NarrationRuntimeTools : Serviceable
    {
        [Command("narration")]
        public static bool Narration
        {
            get => DebugModes.Narration;
            set => DebugModes.Narration = value;
        }

        [Command("narration.topic")]
        public static void ShowTopic(string topicName)
        {
            Assert.IsTrue(Settings.ContainsTopic(topicName), $"No topic {topicName} exit in settings!");
            // Narration is switched on before the topic is emitted, so subscribers see the flag
            // already set.
            Narration = true;
            NarrationBlackboardService.OnDebugTopicRequested.OnNext(Settings.GetTopic(topicName));
        }

        [Command("narration.hand")]
        public static int HandType
        {
            get => MetaStateService.Narration.handType;
            set => MetaStateService.Narration.handType = value;
        }
    }
}
