/*
 * Serializable save data for a gatherer: hut id (0 after leaving), target deposit field and both
 * phases, which Gatherer compares by order. Newtonsoft uses the private constructor.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Rendania.Characters.Villagers
{
  [Serializable]
  public class GathererState : ActorRoleState
  {
    public int gathererHut;
    public Vector2Int targetResource;
    public Gatherer.GatheringPhase gatheringPhase;
    public Gatherer.StoringPhase storingPhase;
    public string profession = "Missing";

    [JsonConstructor]
    GathererState() { }

    public GathererState(int villagerId, string profession) : base(villagerId)
    {
      this.profession = profession;
    }
  }
}
