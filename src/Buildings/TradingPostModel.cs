/*
 * Asset configuration for the trading post: its prefab, no profession (null), and a flag saying it
 * is not a production building.
 */
using Rendania.Model;
using UnityEngine;
using UnityEngine.Serialization;

namespace Rendania.Buildings {
[CreateAssetMenu(menuName = "Building/TradingPost")]
public class TradingPostModel : BuildingModel {
    const string CategoryTradingPost = "TradingPost";

    public TradingPost                     prefab;

    public override Building         Prefab               => prefab;
    public override ProfessionModel  Profession           => null;
    public override bool             IsProductionBuilding => false;
}
}
