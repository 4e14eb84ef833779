/*
 * Topic generators turn a villager's situation into a thought text key, or return null when the
 * topic does not apply. GetTopicThought stores the villager in a field before calling the
 * subclass, so State and Race refer to that villager. One generator instance can therefore serve
 * many villagers, one call at a time. The subclasses cover death, leaving, homelessness per
 * season, hunger or low food, resolve standing and missing needs.
 */
using Rendania.Model;
using Rendania.Services;

namespace Rendania.Characters.Villagers.Thought {
  public abstract class VillagerTopicGenerator : Serviceable {
    protected Villager villager;

    public string GetTopicThought( Villager villager ) {
      this.villager = villager;
      return GetInternalTought();
    }

    protected abstract string GetInternalTought();


    protected VillagerState State => villager.state;
    protected RaceModel Race => villager.raceModel;
  }

  public class DeathTopic : VillagerTopicGenerator {
    protected override string GetInternalTought() {
      if ( State.isAlive )
        return null;

      return villager.GetLossText();
    }
  }

  public class LeavingTopic : VillagerTopicGenerator {
    protected override string GetInternalTought() {
      if ( !villager.leavingBrain.IsMarkedToLeave() )
        return null;

      return "Villagers_Thoughts_Leaving";
    }
  }

  public class BasicHouseTopic : VillagerTopicGenerator {
    protected override string GetInternalTought() {
      if ( villager.HaveHouse() )
        return null;

      switch ( Season ) {
        case Season.Drizzle:
          return "Villagers_Thoughts_Homless_Drizzle";
        case Season.Clearance:
          return "Villagers_Thoughts_Homless_Clearance";
        case Season.Storm:
          return "Villagers_Thoughts_Homless_Storm";
        default:
          // Any season other than the three listed throws.
          throw new System.NotImplementedException( Season.ToString() );
      }
    }
    private Season Season => CalendarService.Season;
  }

  public class FoodTopic : VillagerTopicGenerator {
    protected override string GetInternalTought() {
      if ( villager.IsImpactedBy( Race.hungerEffect ) )
        return "Villagers_Thoughts_Hungry";

      // Example: when the stored food count is below the configured alert minimum, the low food
      // thought is returned even for a villager who is not hungry.
      if ( GoodsService.CountStoredFood() < Settings.monitorsConfig.lowFoodMinToAlert )
        return "Villagers_Thoughts_LowFood";

      return null;
    }
  }

  public class ResolveTopic : VillagerTopicGenerator {
    protected override string GetInternalTought() {
      // The checks run in order, so high resolve takes precedence over leaving or favoritism.
      if ( ResolveService.GetRoundedResolveFor( Race.Name ) >= ResolveService.GetMinResolveForReputation( Race.Name ) )
        return "Villagers_Thoughts_HighResolve";

      if ( ResolveService.IsRaceLeaving( Race.Name ) )
        return "Villagers_Thoughts_LowResolve";

      if ( ResolveService.IsFavored( Race.Name ) )
        return "Villagers_Thoughts_UnfairTreatment_Beneficent";

      if ( ResolveService.IsAnyFavored() )
        return "Villagers_Thoughts_UnfairTreatment_Victim";

      return null;
    }
  }

  public class NeedsTopic : VillagerTopicGenerator {
    protected override string GetInternalTought() {
      // Needs are checked in a shuffled copy of the list, so repeated calls can pick a different
      // unmet need that has thought text.
      foreach ( var need in Race.needs.ShuffleToNew() ) {
        if ( need.presentation.missingThought.HasText && !villager.IsImpactedBy( need.effect ) )
          return need.presentation.missingThought.Text;
      }

      return null;
    }
  }
}
