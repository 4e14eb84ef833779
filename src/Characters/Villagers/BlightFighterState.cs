/*
 * Serializable snapshot of one blight fighter: post id, target building id, work time window and
 * one phase per job, all read and written directly by BlightFighter. The private parameterless
 * constructor is the one Newtonsoft.Json uses when loading.
 */
using System;
using Rendania.Buildings;
using Rendania.Controller;
using Rendania.Controller.Generator;
using Rendania.Controller.Saver;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Services;
using Rendania.WorldMap;

namespace Rendania.Characters.Villagers
{
    [Serializable]
    public class BlightFighterState : ActorRoleState
    {
        /// <summary>
        /// Stays "Missing" if loaded data has no profession.
        /// </summary>
        public string profession = "Missing";
        /// <summary>
        /// 0 means no post; it is set so on leaving the post or losing the workplace.
        /// </summary>
        public int post;
        public int targetBuilding;
        public float workStartTime;
        public float workEndTime;
        public BlightFighter.DeliveryPhase deliveryPhase;
        public BlightFighter.ProducingPhase producingPhase;
        public BlightFighter.FightingPhase fightingPhase;

        [Newtonsoft.Json.JsonConstructor]
        private BlightFighterState() { }

        public BlightFighterState(int villagerId, string profession) : base(villagerId)
        {
            this.profession = profession;
        }
    }
}
