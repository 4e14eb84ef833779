/*
 * Serializable save data for a forager: camp id (0 after leaving), target resource field and both
 * phases, which Forager compares by order. Newtonsoft uses the private constructor, and profession
 * keeps its default unless given.
 */
using System;
using Rendania.Buildings;
using Rendania.Model.Configs;
using Rendania.Services;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

namespace Rendania.Characters.Villagers
{
  [Serializable]
  public class ForagerState : ActorRoleState
  {
    [UsedImplicitly]
    public int camp;
    [UsedImplicitly]
    public Vector2Int targetResource;
    [UsedImplicitly]
    public Forager.GatheringPhase gatheringPhase;
    [UsedImplicitly]
    public Forager.StoringPhase storingPhase;
    
    public string profession = "Missing";

    [JsonConstructor]
    ForagerState() { }

    public ForagerState(int villagerId, string profession) : base(villagerId)
    {
      this.profession = profession;
    }
  }
}
