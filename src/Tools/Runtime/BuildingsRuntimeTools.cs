using Rendania.Model.Meta;
using Rendania.Services;

namespace Rendania.Tools.Runtime
{
    public class BuildingsRuntimeTools : Serviceable
    {
        public static void Unlock(string name)
        {
            GameContentService.Unlock(Settings.GetBuilding(name));
        }

        public static void Lock(string name)
        {
            GameContentService.Lock(Settings.GetBuilding(name));
        }

        /// <summary>
        /// Play number of games just to see how reputation rewards will be rolled by the game - useful when changing weights
        /// </summary>
        /// <param name="games">How many games to simulate</param>
        /// <param name="unlockAll">You can test current weights or may emulate, that all unlocks are already active</param>
        public static string TestRolls(int games, bool unlockAll = true)
        {
            if (unlockAll)
                MetaRuntimeTools.SetLevel(IronmanService.MetaConfig.levels.Length - 1);

            VillagerRuntimeTools.FillAllRaces();
            string result = ReputationRewardsService.DebugRolls(games);
            Log.Info(result);
            return result;
        }
    }
}
