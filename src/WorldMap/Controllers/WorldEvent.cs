using Rendania.Model;
using UnityEngine;

namespace Rendania.WorldMap.Controllers
{
    /// <summary>
    /// A world event placed on the map: the event's model and its state in the current cycle.
    /// </summary>
    public class WorldEvent : WorldMB
    {
        public WorldEventModel model;
        public WorldEventState state;
    }
}
