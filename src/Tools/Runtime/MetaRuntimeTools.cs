/*
 * Console commands that change meta progression: profile level, experience, capital upgrades, goal
 * rewards, won difficulty and seal, and content unlocks. UnlockEverything and the early, medium
 * and late presets all go through UnlockMetaPartially. That method runs CompleteMetaProgress,
 * SetFinishedDifficulty and SetFinishedSeal in order and logs the first exception. The level and
 * seal steps both consume rewards for each level between the stored level and the target, then
 * store the new level. SetFinishedSeal also refreshes the world cycle length, and raises a
 * calendar event when world services are loaded.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Meta;
using Rendania.Services;
using Rendania.Services.World;
using Rendania.WorldMap;
using JetBrains.Annotations;
using QFSW.QC;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Tools.Runtime
{
    // ReSharper disable Unity.PreferAddressByIdToGraphicsParams
    public class MetaRuntimeTools : Serviceable
    {
        /// <summary>
        /// Lists the alias and description of each console command in the executing assembly and
        /// also copies the text to the clipboard.
        /// </summary>
        [Command("meta.ShowAllCommands")]
        private static string PrintAllConsoleCommands()
        {
            var sb = new StringBuilder();
            // Reflection.
            var types = Assembly.GetExecutingAssembly().GetTypes();

            // GetMethods() without binding flags returns public methods only. Private command
            // methods such as this one, and commands on properties, are not listed.
            foreach (var attribute in types.SelectMany(t => t.GetMethods())
                         .Where(m => m.GetCustomAttributes(typeof(CommandAttribute), false).Length > 0)
                         .Select(m => m.GetCustomAttribute<CommandAttribute>()).ToArray())
            {
                sb.AppendLine($"{attribute.Alias} {attribute.Description}");
            }

            string result = sb.ToString();
            GUIUtility.systemCopyBuffer = result;

            return result;
        }

        [Command("meta.setLevel")]
        public static void SetLevel(int level)
        {
            // Caps the target at the last level index.
            level = Mathf.Min(level, IronmanService.MetaConfig.levels.Length - 1);
            // Consumes the rewards of every level from the stored level up to target - 1. For
            // example, from level 2 to level 5, the rewards of levels 2, 3 and 4 are consumed. A
            // target below the current level consumes nothing but still lowers the level.
            for (var i = MetaStateService.Level.level;
                 i < IronmanService.MetaConfig.levels.Length && i < level;
                 i++)
            {
                foreach (var reward in IronmanService.MetaConfig.levels[i].rewards)
                {
                    reward.Consume();
                }
            }

            MetaStateService.Level.level = level;
            // exp and targetExp are both set to the target level's expCeiling, and embark bonuses
            // are rebuilt from the new level.
            MetaStateService.Level.exp = IronmanService.MetaConfig.levels[level].expCeiling;
            MetaStateService.Level.targetExp = IronmanService.MetaConfig.levels[level].expCeiling;
            MetaStateService.RebuildEmbarkBonuses();
        }

        [Command("meta.getLevel")]
        public static int GetLevel()
            => MetaStateService.Level.level;

        [Command("meta.setFinishedDifficulty")]
        public static void SetFinishedDifficulty(int index)
        {
            // Clamped to the range 0 to the index of the last difficulty in Settings.
            MetaStateService.Stats.highestWonDifficulty =
                Mathf.Clamp(index, 0, Settings.difficulties.Last().index);
        }

        [Command("meta.setFinishedSeal")]
        public static void SetFinishedSeal(int sealIndex)
        {
            // An index outside worldSeals clears the highest won seal to null.
            MetaStateService.Stats.highestWonSeal =
                Settings.worldSeals.HasIndex(sealIndex) ? Settings.worldSeals[sealIndex].Name : null;
            if (WorldStateService.Loaded)
            {
                // The cycle length is recalculated only when world state is loaded, and the
                // calendar event fires only when a WorldController exists and world services are
                // loaded.
                WorldStateService.Cycle.yearsInCycle = WorldStateService.CalculateYearsInCycle();
            }

            if (WorldController != null && WorldServices.Loaded)
            {
                WorldBlackboardService.OnWorldCalendarChanged.OnNext();
            }
        }

        [Command("meta.setExp")]
        public static void SetExp(int exp)
        {
            // Only exp changes; level and targetExp keep their values.
            MetaStateService.Level.exp = exp;
        }

        [Command("meta.getDistance")]
        public static string GetDistance()
        {
            Assert.IsTrue(GameController != null,
                "This does nothing outside the game!");
            Assert.IsTrue(StateService.Loaded, "State not loaded yet!");

            return
                $"Playing on a field {StateService.Conditions.worldMapField}, {StateService.Conditions.worldMapField.CubicDistanceTo(Vector3Int.zero)} fields from Capital.";
        }

        [Command("meta.grantReward")]
        public static void GrantMetaReward(string metaReward)
        {
            // Looks the reward up by name and consumes it once.
            Settings.GetMetaReward(metaReward).Consume();
        }

        /// <summary>
        /// Full unlock: the last level index, the highest difficulty, all goal rewards and the last
        /// seal. Ironman is unlocked afterwards. Gameplay content is unlocked too unless onlyMeta
        /// is true.
        /// </summary>
        [Command("meta.unlockAll")]
        public static void UnlockEverything(bool onlyMeta = false)
        {
            UnlockMetaPartially(
                IronmanService.MetaConfig.levels.Length - 1,
                Settings.difficulties.Last().index,
                true,
                Settings.worldSeals.Length - 1);

            // Runs even if the meta steps threw, because UnlockMetaPartially logs the exception
            // and does not rethrow it.
            UnlockIronman();

            if (!onlyMeta)
            {
                ApplyRewardsDuringGameplay();
            }
        }

        private static void UnlockMetaPartially(int level, int diff, bool goals, int sealIndex)
        {
            // The first step that throws stops the rest of the group. For example, if
            // CompleteMetaProgress fails, the difficulty and seal are left unchanged.
            try
            {
                CompleteMetaProgress(level, goals);
                SetFinishedDifficulty(diff);
                SetFinishedSeal(sealIndex);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        [Command("meta.UnlockEarly")]
        public static void UnlockEarlyMeta()
        {
            // Unlike the other two values, level and seal scale by Length, while difficulty scales
            // by the last index. For example, with 20 levels, a last difficulty index of 8 and 4
            // seals, this gives level 5, difficulty 2 and seal 1. Goal rewards are not granted.
            var level = Mathf.FloorToInt(IronmanService.MetaConfig.levels.Length * 0.25f);
            var diff = Mathf.FloorToInt(Settings.difficulties.Last().index * 0.25f);
            UnlockMetaPartially(level, diff, false, Mathf.FloorToInt(Settings.worldSeals.Length * 0.25f));
        }

        [Command("meta.unlockMedium")]
        public static void UnlockMediumMeta()
        {
            var level = Mathf.FloorToInt(IronmanService.MetaConfig.levels.Length * 0.5f);
            var diff = Mathf.FloorToInt(Settings.difficulties.Last().index * 0.5f);
            UnlockMetaPartially(level, diff, false, Mathf.FloorToInt(Settings.worldSeals.Length * 0.5f));
        }

        [Command("meta.unlockLate")]
        public static void UnlockLateMeta()
        {
            var level = Mathf.FloorToInt(IronmanService.MetaConfig.levels.Length * 0.75f);
            var diff = Mathf.FloorToInt(Settings.difficulties.Last().index * 0.75f);
            UnlockMetaPartially(level, diff, false, Mathf.FloorToInt(Settings.worldSeals.Length * 0.75f));
        }

        [Command("meta.unlockDecos")]
        public static void UnlockDecorations()
        {
            // Only DecorationModel buildings are unlocked.
            foreach (var buildingModel in Settings.Buildings)
            {
                if (buildingModel is not DecorationModel)
                {
                    continue;
                }

                GameContentService.Unlock(buildingModel);
            }
        }

        [Command("meta.isunlocked")]
        public static bool IsBuildingUnlocked(string name)
        {
            return MetaConditionsService.IsUnlocked(Settings.GetBuilding(name));
        }

        private static void UnlockIronman()
        {
            ProfilesService.UnlockIronman();
        }

        /// <summary>
        /// Unlocks each capital upgrade whose requiredLevel is at most level. It then consumes
        /// level rewards from the stored level up to level - 1. When goals is true, it consumes
        /// every goal's rewards except experience rewards, whether or not the goal was already
        /// rewarded, and without setting any goal flags. Finally it consumes all capital-home
        /// unlock rewards. The stored level is written last, so the reward loop starts from the old
        /// value.
        /// </summary>
        private static void CompleteMetaProgress(int level, bool goals)
        {
            foreach (var structure in Settings.capitalStructures)
            {
                foreach (var upgrade in structure.upgrades)
                {
                    if (upgrade.requiredLevel > level)
                    {
                        continue;
                    }

                    Unlock(upgrade);
                }
            }

            for (var i = MetaStateService.Level.level; i < level; i++)
            {
                foreach (var reward in IronmanService.MetaConfig.levels[i].rewards)
                {
                    reward.Consume();
                }
            }

            if (goals)
            {
                foreach (var goal in MetaStateService.Goals.goals)
                {
                    foreach (var reward in Settings.GetGoal(goal.model).rewards)
                    {
                        if (reward is ExpMetaRewardModel)
                        {
                            continue;
                        }

                        reward.Consume();
                    }
                }
            }

            foreach (var reward in Settings.metaRewards)
            {
                if (reward is not CapitalHomeUnlockMetaRewardModel cap)
                {
                    continue;
                }

                cap.Consume();
            }

            MetaStateService.Level.level = level;
        }

        /// <summary>
        /// The duplicate check makes a repeated call a no-op, so an upgrade's rewards are consumed
        /// only the first time it is unlocked. The name is added both to the all-time list and to
        /// the current-cycle list.
        /// </summary>
        private static void Unlock(CapitalUpgradeModel model)
        {
            if (MetaStateService.Capital.unlockedUpgrades.Contains(model.Name))
            {
                return;
            }

            MetaStateService.Capital.unlockedUpgrades.Add(model.Name);
            MetaStateService.Capital.currentCycleUnlockedUpgrades.Add(model.Name);
            foreach (var reward in model.rewards)
            {
                reward.Consume();
            }
        }

        private static void ApplyRewardsDuringGameplay()
        {
            // Outside a running game there is no GameController, and nothing is unlocked.
            if (GameController == null)
            {
                return;
            }

            // Unlocks the buildings recorded in meta content and then every building in Settings.
            foreach (var building in MetaStateService.Content.buildings)
            {
                GameContentService.Unlock(Settings.GetBuilding(building));
            }

            foreach (var resource in Settings.Buildings)
            {
                GameContentService.Unlock(resource);
            }
        }
    }
}
