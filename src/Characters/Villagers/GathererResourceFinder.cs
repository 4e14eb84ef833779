/*
 * Picks the deposit a gatherer should start on for a hut's recipe. GetResourceToStart records the
 * hut, then FindBestResourceFor scans the available deposits of the recipe's good. It skips those
 * that cannot be gathered for that recipe and folds the rest into one best candidate, returning
 * null if nothing qualifies.
 */
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Services;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Characters.Villagers
{
  public class GathererResourceFinder : Serviceable
  {
    struct DepositeCandidate
    {
      public readonly ResourceDeposit resource;
      public readonly float distance;
      /// <summary>
      /// Copy of the deposit's priority taken when the candidate was made, compared against each
      /// later deposit.
      /// </summary>
      public readonly int prio;

      public DepositeCandidate(ResourceDeposit resource, float distance, int prio)
      {
        this.resource = resource;
        this.distance = distance;
        this.prio = prio;
      }
    }

    Gatherer gatherer;
    GathererHut gathererHut;

    public GathererResourceFinder(Gatherer gatherer)
    {
      this.gatherer = gatherer;
    }

    public ResourceDeposit GetResourceToStart(GathererHutRecipeModel recipe, GathererHut gathererHut)
    {
      this.gathererHut = gathererHut;
      return FindBestResourceFor( recipe, recipe.refGood.Name);
    }

    ResourceDeposit FindBestResourceFor(GathererHutRecipeModel recipeModel, string goodName)
    {
      var res = new DepositeCandidate();
      foreach (var resource in DepositsService.AvailableDeposits[goodName])
      {
        if (!resource.CanBeGathered(recipeModel))
          continue;

        res = GetBetter(res, resource, GetDistanceTo(resource));
      }

      if (DebugModes.Assertions)
        Assert.IsNotNull(res.resource,
          $"{gatherer} can't find anything to obtain {goodName} for {gathererHut}");

      return res.resource;
    }

    /// <summary>
    /// Out-of-range deposits never replace the current candidate. Higher deposit priority wins
    /// regardless of distance; equal priority falls back to distance from the hut entrance, and a
    /// tie keeps the current one. E.g. priority 2 at 40 beats priority 1 at 5.
    /// </summary>
    DepositeCandidate GetBetter(DepositeCandidate current, ResourceDeposit toCheck, float distance)
    {
      if (!DepositsService.InDistance(gathererHut, toCheck))
        return current;

      if (!current.resource)
        return CreateCandidate(toCheck);
      if (current.prio > toCheck.State.prio)
        return current;
      if (current.prio < toCheck.State.prio)
        return CreateCandidate(toCheck);

      return GetClosest(current, toCheck, distance);
    }

    DepositeCandidate GetClosest(DepositeCandidate current, ResourceDeposit toCheck, float distance)
    {
      if (current.distance <= distance)
        return current;
      return new DepositeCandidate(toCheck, distance, toCheck.State.prio);
    }

    DepositeCandidate CreateCandidate(ResourceDeposit toCheck)
    {
      return new DepositeCandidate(toCheck, GetDistanceTo(toCheck), toCheck.State.prio);
    }

    float GetDistanceTo(ResourceDeposit res)
    {
      return Vector3.Distance(gathererHut.Entrance, res.Position);
    }
  }
}
