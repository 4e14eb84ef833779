/*
 * Answers meta-progression unlock questions for effects, buildings, races, traders, rewards and
 * difficulties. For the first four kinds it also gives an int unlock level. A building can be
 * checked as essential either by its model or by its name.
 */
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Meta;
using Rendania.Model.Trade;

namespace Rendania.Services
{
    public interface IMetaConditionsService : IMetaService, IService
    {
        bool IsEssential(BuildingModel building);
        bool IsEssential(string building);
        bool IsUnlocked(EffectModel model);
        bool IsUnlocked(BuildingModel model);
        bool IsUnlocked(RaceModel model);
        bool IsUnlocked(TraderModel model);

        int GetUnlockLevel(EffectModel model);
        int GetUnlockLevel(BuildingModel model);
        int GetUnlockLevel(RaceModel model);
        int GetUnlockLevel(TraderModel model);

        bool IsUnlocked(MetaRewardModel reward);
        bool IsUnlocked(DifficultyModel difficulty);
        /// <summary>
        /// A difficulty can be queried by int index as well as by model, and the highest unlocked
        /// difficulty can be fetched.
        /// </summary>
        bool IsDifficultyUnlocked(int index);
        DifficultyModel GetMaxUnlockedDifficulty();
    }
}
