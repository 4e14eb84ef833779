/*
 * Twitch faction asset: its display data, join command, chat responses, news text, optional effect
 * sounds and command-triggered effects.
 */
using System;
using Rendania.Model.Sound;
using Newtonsoft.Json;
using UnityEngine;

namespace Rendania.Model.Twitch
{
    [CreateAssetMenu(menuName = "Rendania/Twitch/Faction")]
    public class TwitchFactionModel : SO
    {
        [Header("GENERAL")]
        public Sprite icon;
        public LocaText displayName;
        /// <summary>
        /// The two require flags are plain settings whose meaning is decided by the code that reads
        /// them.
        /// </summary>
        public bool requiresVillager;
        public bool requiresGlade;

        [Header("COMMANDS")]
        public LocaText joinCommand;

        [Header("RESPONSES")]
        public LocaText joinMsg;
        public LocaText removedMsg;
        public LocaText replacedMsg;
        public LocaText killedMsg;

        [Header("IN GAME NEWS")]
        public LocaText joinNews;
        
        [Header("SOUNDS")]
        [AllowedNull] public SoundRef effectAppliedSound;
        [AllowedNull] public SoundRef effectRemovedSound;

        [Header("EFFECTS")]
        public TwitchFactionEffect[] effects;
    }

    [Serializable]
    public class TwitchFactionEffect
    {
        /// <summary>
        /// The chat command text that applies this effect.
        /// </summary>
        public LocaText command;
        public EffectModel effect;
    }
}
