/*
 * Data for one seal kit: icon, dialogue, description, reward and parts. Seal builds one
 * SealKitState for each entry.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    public class SealKitModel
    {
        public Sprite icon;
        public LocaText dialogue;
        public LocaText description;
        public EffectModel reward;
        public SealPartModel[] parts;
    }
}
