namespace Rendania.WorldMap.Controllers
{
    /// <summary>
    /// A finished town shown on the world map.
    /// </summary>
    public class WorldCity : WorldMB
    {
    }
}
