/*
 * Asset listing roadmap features in array order, each with an image, a localized name and a
 * completed flag.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Standalone Configs/Roadmap")]
    public class RoadmapConfig : SO
    {
        public RoadmapFeature[] features;
    }

    [Serializable]
    public class RoadmapFeature
    {
        public Sprite image;
        public LocaText displayName;
        public bool completed;
    }
}
