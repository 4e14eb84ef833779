/*
 * Answers food and fuel questions about goods: it lists all food and fuel models, checks stock and
 * counts stored goods.
 */
using Rendania.Model;
using Rendania.View.Events;
using UnityEngine;

namespace Rendania.Services
{
    public interface IGoodsService : IGameService, IService
    {
        GoodModel[] AllFood { get; }
        GoodModel[] Fuels { get; }

        /// <summary>
        /// amount defaults to 1 when callers omit it.
        /// </summary>
        Good GetAnyPermitedFood(RaceModel race, int amount = 1);
        bool IsAnyFuelStored();
        bool IsAnyFoodStored();
        int CountStoredFood();
        int CountGoodsFrom(ModelTag tag);
    }
}
