using Rendania.Model;

namespace Rendania.View.HUD.SeasonConditions
{
    /// <summary>
    /// A simple or conditional seasonal effect reduced to what the season HUDs sort and show by.
    /// </summary>
    public class SeasonEffectData
    {
        public string name;
        public Season season;
        public bool isSimple;
        public int hostilityLevel;
    }
}
