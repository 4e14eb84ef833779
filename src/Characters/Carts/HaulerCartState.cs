/*
 * Saved progress of a hauler cart: its home workplace, source storage, served building and the
 * phase of each job. Json uses the private constructor, while game code uses the one that takes
 * the actor id.
 */
using Newtonsoft.Json;
using System;

namespace Rendania.Characters.Carts {
  [Serializable]
  public class HaulerCartState : ActorRoleState {
    public int workplaceId;
    public int targetStorage;
    public int storage;
    public int servedBuilding;

    public HaulerCart.DeliveryPhase deliveryPhase;
    public HaulerCart.StoringPhase storingPhase;

    public string profession = "Missing";

    [JsonConstructor]
    private HaulerCartState() { }

    public HaulerCartState( int villagerId ) : base( villagerId ) { }
  }
}
