/*
 * Pools good objects and goods piles by good name. The Get methods take a parent transform, and
 * the Release methods take back an instance under the same good name.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Services
{
    public interface IItemsPoolService : IGameService, IService
    {
        GameObject GetGood(string goodName, Transform parent);
        GoodsPile GetPile(string goodName, Transform parent);

        void ReleaseGood(string goodName, GameObject go);
        void ReleasePile(string goodName, GoodsPile pile);
    }
}
