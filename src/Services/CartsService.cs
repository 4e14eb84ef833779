/*
 * Keeps live carts by id, spawns cart prefabs at a production building's entrance, and removes a
 * cart of a given model from a building. Spawning does not add to Carts; only Register and
 * Unregister change the dictionary, and debug assertions guard against double or missing
 * registration.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.Characters.Carts;
using Rendania.Model;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class CartsService : GameService, ICartsService
    {
        public Dictionary<int, Cart> Carts { get; private set; } = new Dictionary<int, Cart>();

        public Cart SpawnNewCart(CartModel model, ProductionBuilding building)
        {
            var cart = Object.Instantiate(model.prefab);
            cart.transform.position = building.Entrance;
            cart.transform.rotation = Quaternion.identity;
            cart.state.model = model.Name;
            cart.SetUp(building);
            return cart;
        }

        public void RemoveCartFrom(CartModel model, ProductionBuilding building)
        {
            // Takes the first cart id on the building whose cart uses this model; GetCart throws
            // for any listed id that is no longer registered.
            int i = building.ProductionBuildingState.carts.FindIndex(id => Serviceable.CartsService.GetCart(id).model == model);
            if (i < 0)
            {
                Log.Info($"Can't find cart {model.Name} to remove from {building}");
                return;
            }

            // Only this one cart is told to die; other carts of the same model stay.
            Serviceable.CartsService.GetCart(building.ProductionBuildingState.carts[i]).Die(true, 25f);
        }

        public Cart GetCart(int id)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(Carts.ContainsKey(id), $"Can't find cart of id {id}");
            }

            return Carts[id];
        }

        public void Register(Cart cart)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsFalse(Carts.ContainsKey(cart.Id));
            }

            Carts.Add(cart.Id, cart);
        }

        public void Unregister(Cart cart)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(Carts.ContainsKey(cart.Id));
            }

            Carts.Remove(cart.Id);
        }

        public bool IsAlive(int id)
        {
            // Checks the key first, so an unknown id gives false instead of going through GetCart.
            return Carts.ContainsKey(id) && GetCart(id).state.isAlive;
        }
    }
}
