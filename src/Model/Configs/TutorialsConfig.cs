/*
 * Asset that holds timings, positions, eases, seeds and wiki topics for four tutorial games and
 * the world-map tutorial. Its lookup methods map a tutorial's number, biome or phase to its
 * TutorialGameConfig. The lookups check the four tutN fields in order and throw
 * NotImplementedException when nothing matches, so callers must pass only values that belong to
 * one of the four tutorials. GetStartPhaseFor and GetEndPhaseFor chain the tutorials: each one
 * starts at the phase where the previous one ends.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Rendania.Model;
using Rendania.Tutorial.Model;
using Rendania.WorldMap;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Tutorials")]
    public class TutorialsConfig : SO
    {    
        /// <summary>
        /// These four slots are matched by reference in the lookups below. They must be distinct
        /// assets, or the earlier slot wins every lookup.
        /// </summary>
        [Header("Game Configs")]
        public TutorialGameConfig tut1Config;
        public TutorialGameConfig tut2Config;
        public TutorialGameConfig tut3Config;
        public TutorialGameConfig tut4Config;
        
        [UnityEngine.Header("Tutorial I - Times")]
        public float cameraControlLinger = 1f;
        public float woodDuration = 8f;
        
        [UnityEngine.Header("Tutorial II - Resolve")]
        public float resolvePreDelay = 1f;
        public float lowResolveDelay = 3f;
        public float lowResolveDuration = 8f;
        public float highResolveDelay = 8f;
        public float highResolveDuration = 8f;
        public float resolveBarAnimationDuration = 1;
        /// <summary>
        /// DOTween easing for the resolve bar animation, InOutSine by default.
        /// </summary>
        public Ease resolveBarAnimationEase = Ease.InOutSine;
        
        [UnityEngine.Header("Tutorial II - Needs")]
        public float needsInitialDelay = 8f;
        public float needsPanelHideDelay = 8f;
        public float needsEndDelay = 3f;
        public float farmMovementDuration = 1f;
        public Ease farmMovementEase = Ease.InOutSine;
        [UnityEngine.Header("Tutorial II - Farm")]
        public Vector3 farmMovementPosition;
        public Vector3 workshopMovementPosition;
        public CapitalUpgradeModel firstUpgrade;
        public int initialWorldMapSeed;
        public int postTutorialWorldMapSeed;
        public Vector3 worldIntroInitialCameraPosition;
        public Vector3 worldIntroTargetCameraPosition;

        [UnityEngine.Header("Tutorial III - Hostility")]
        public float hostilityTooltipDelay = 1f;

        [UnityEngine.Header("Tutorial IV - Engines")]
        public int cystsAmount = 3;
        public float cystsSpawnDelay = 0.1f;
        public float workshopMovementDuration = 1f;
        
        [Header("World Tutorial - World")]
        public int minWorldTutorialLevel = 2;
        /// <summary>
        /// Each tutorial's end topics have their own delay, and both delays are zero by default.
        /// </summary>
        [Header("Read More Topics")]
        public float tut1EndTopicsDelay = 0.0f;
        public WikiTopic[] tut1EndTopics;
        public float tut2EndTopicsDelay = 0.0f;
        public WikiTopic[] tut2EndTopics;
        public WikiTopic[] thirdGameTopics;
        public WikiTopic[] ascensionsTopics;
        public WikiTopic traderTopic;
        public WikiTopic storageTopic;
        public WikiTopic relicTopic;
        public WikiTopic blightTopic;
        [Header("Read More World Topics")]
        public WikiTopic tradeRoutesTopic;
        public WikiTopic consumptionControlTopic;
        public WikiTopic[] worldInitialTopics;
        
        public float worldIntroMovementDelay = 2f;
        public float worldIntroMovementDuration = 1f;
        public Ease worldIntroMovementEase = Ease.InOutSine;
        public float worldSealsTutorialDelay = 2f;
        public float worldSealsMovementDuration = 4f;
        public float worldEmbarkMovementDuration = 2f;
        public float worldEmbarkCameraPathRatio = .25f;
        public Vector3 worldEmbarkCameraOffset = new(0, 0, -2);
        public float worldEmbarkIntroInputReleaseDelay = 2f;

        /// <summary>
        /// Maps 1 to 4 onto the matching slot. Any other number, such as 0, 5 or a negative value,
        /// throws.
        /// </summary>
        public TutorialGameConfig GetConfigFor(int tutorial)
        {
            switch (tutorial)
            {
                case 1: return tut1Config;
                case 2: return tut2Config;
                case 3: return tut3Config;
                case 4: return tut4Config;
                default: throw new NotImplementedException($"Can't find tutorial for number {tutorial}!");
            }
        }

        /// <summary>
        /// Returns the first slot whose biome equals the given one, checking tut1 through tut4 in
        /// order. If two slots share a biome, the later one is never returned.
        /// </summary>
        public TutorialGameConfig GetConfigFor(BiomeModel biome)
        {
            if(biome == tut1Config.biome) return tut1Config;
            if(biome == tut2Config.biome) return tut2Config;
            if(biome == tut3Config.biome) return tut3Config;
            if(biome == tut4Config.biome) return tut4Config;

            throw new NotImplementedException($"Can't find tutorial for biome {biome.Name}!");
        }

        /// <summary>
        /// Works on the enum's integer values, so each tutorial's phases must be declared in one
        /// contiguous run from its first phase to its EndTopics phase, both ends included. For
        /// example, a phase whose value lies between Tut2_StartCamp and Tut2_EndTopics returns
        /// tut2Config. A phase outside all four ranges throws.
        /// </summary>
        public TutorialGameConfig GetConfigFor(TutorialPhase phase)
        {
            if ((int)phase >= (int)TutorialPhase.Tut1_Introduction && (int)phase <= (int)TutorialPhase.Tut1_EndTopics) return tut1Config;
            if ((int)phase >= (int)TutorialPhase.Tut2_StartCamp && (int)phase <= (int)TutorialPhase.Tut2_EndTopics) return tut2Config;
            if ((int)phase >= (int)TutorialPhase.Tut3_StartWorksite && (int)phase <= (int)TutorialPhase.Tut3_EndTopics) return tut3Config;
            if ((int)phase >= (int)TutorialPhase.Tut4_StartBuilder && (int)phase <= (int)TutorialPhase.Tut4_EndTopics) return tut4Config;
            
            throw new NotImplementedException($"Can't find tutorial for phase {phase}!");
        }
        
        /// <summary>
        /// Tutorial 1 starts at None, and each later tutorial starts at the end phase of the one
        /// before it. For tut3Config the result is Tut2End, the same value
        /// GetEndPhaseFor(tut2Config) returns.
        /// </summary>
        public TutorialPhase GetStartPhaseFor(TutorialGameConfig config)
        {
            if(config == tut1Config) return TutorialPhase.None;
            if(config == tut2Config) return TutorialPhase.Tut1End;
            if(config == tut3Config) return TutorialPhase.Tut2End;
            if(config == tut4Config) return TutorialPhase.Tut3End;
            
            throw new NotImplementedException($"Can't find end phase phase for {config}!");
        }
        
        /// <summary>
        /// Returns the End phase for the matching slot. Together with GetStartPhaseFor, this makes
        /// the end of tutorial n the start of tutorial n+1.
        /// </summary>
        public TutorialPhase GetEndPhaseFor(TutorialGameConfig config)
        {
            if(config == tut1Config) return TutorialPhase.Tut1End;
            if(config == tut2Config) return TutorialPhase.Tut2End;
            if(config == tut3Config) return TutorialPhase.Tut3End;
            if(config == tut4Config) return TutorialPhase.Tut4End;
            
            throw new NotImplementedException($"Can't find end phase phase for {config}!");
        }
    }
}
