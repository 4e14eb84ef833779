/*
 * Serializable save data for a production storage cart: the building it serves, with 0 meaning
 * none, and the delivery phase it stopped in.
 */
using Rendania.Model.State;
using Newtonsoft.Json;
using System;
using UnityEngine;
using static Rendania.Characters.Carts.ProductionStorageCart;

namespace Rendania.Characters.Carts
{
[Serializable]
public class ProductionStorageCartState : ActorRoleState
{
    [JsonConstructor]
    private ProductionStorageCartState() { }

    public ProductionStorageCartState(int villagerId) : base(villagerId) { }

    public int workplaceId;

    public StoringPhase storingPhase = StoringPhase.None;
}
}
