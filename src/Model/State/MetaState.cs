/*
 * Top-level persistent profile state that groups the account, level, rewards, content, progress
 * and history sections for serialization. Most sections are created empty along with the object.
 * content, perks, embarkBonuses and gameConditions have no initialiser and stay null until they
 * are assigned.
 */
using System.Collections.Generic;

namespace Rendania.Model.State {
  public class MetaState {
    public string version;
    public bool isIronman;
    public AccountState account = new();
    public LevelState level = new();
    public MarketingState marketing = new();
    public MetaAnalyticsState analytics = new();
    public MetaStats stats = new();
    public WorldMap.CapitalState capitalState = new();
    public MetaGameplayState gameplay = new();
    public ContentState content;
    public MetaPerksState perks;
    public MetaEconomyState economy = new();
    public MetaRewardsState rewards = new();
    public TutorialState tutorial = new();
    public MetaGoalsState goals = new();
    public SavesSupportState savesSupport = new();
    public GamesHistoryState gamesHistory = new();
    public NarrationState narration = new();
    public IronmanState ironman = new();
    public EmbarkBonusesState embarkBonuses;
    public MetaConditionsState gameConditions;
    public int embarkBonusesSeed;

  }

  public class AccountState {
    public string gameId;
    public string cognitoId;
    public bool fullVersion;
    public long creationTimestamp;
  }

  public class LevelState {
    public int level;
    public int exp;
    public int targetExp;

    /// <summary>
    /// Returns a new LevelState with the same level, exp and targetExp; all three are ints, so
    /// later changes to the copy never affect the original.
    /// </summary>
    public LevelState Copy() {
      return new LevelState() {
        level = level,
        exp = exp,
        targetExp = targetExp,
      };
    }
  }

  public class MetaRewardsState {
    public int expToGrant;
    public List<string> activeRewards = new();
    public List<string> rewardsToGrant = new();
  }

  public class ContentState {
    public List<string> buildings = new();
    public List<string> essentialBuildings = new();
    public List<string> traders = new();
    public List<string> effects = new();
    public List<string> races = new();
    public List<string> embarkEffects = new();
    public List<string> embarkEffectsMetaRewards = new();
    public List<string> embarkGoodsMetaRewards = new();
    /// <summary>
    /// String-keyed counts; starts empty like the lists above.
    /// </summary>
    public Dictionary<string, int> caravanGoods = new();
  }
}
