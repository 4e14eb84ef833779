/*
 * Picks the natural resource a forager should start gathering for a camp's recipe.
 * GetResourceToStart records the camp, then FindBestResourceFor scans the available resources of
 * the recipe's good. It drops those the camp's mode excludes or that are out of range, and keeps
 * one running best candidate. The result is null when nothing qualifies; the assertion reports
 * that only in debug mode.
 */
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Services;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Characters.Villagers
{
  public class ForagerResourceFinder : Serviceable
  {
    struct ResourceCandidate
    {
      public readonly NaturalResource resource;
      public readonly float distance;

      public ResourceCandidate(NaturalResource resource, float distance)
      {
        this.resource = resource;
        this.distance = distance;
      }
    }

    Forager forager;
    Camp camp;
    CampMode Mode => camp.state.mode;

    public ForagerResourceFinder(Forager forager)
    {
      this.forager = forager;
    }

    public NaturalResource GetResourceToStart(CampRecipeModel recip, Camp camp)
    {
      this.camp = camp;
      return FindBestResourceFor(recip.RefGood);
    }

    NaturalResource FindBestResourceFor(string goodName)
    {
      var res = new ResourceCandidate();
      // Filters by the camp's mode: the two OnlyMarked modes need a marked resource, the two
      // NoGlades modes skip glade edges, and OnlyMarkedGlades skips only glade edges that are
      // unmarked.
      foreach (var resource in ResourcesService.AvailableResources[goodName])
      {
        if (!resource.CanBeGathered())
          continue;

        if (IsOnlyMarkedMode() && !resource.IsMarked())
          continue;
        
        if (IsNoGladeMode() && resource.State.isGladeEdge)
          continue;
        
        if (Mode == CampMode.OnlyMarkedGlades && resource.State.isGladeEdge && !resource.IsMarked())
          continue;

        if (InDistance(camp, resource))
          res = GetBetter(res, resource);
      }

      if (DebugModes.Assertions)
        Assert.IsNotNull(res.resource,
          $"{forager} can't find anything to obtain {goodName} for {camp}");

      return res.resource;
    }

    bool IsNoGladeMode() => Mode == CampMode.NoGlades || Mode == CampMode.NoGladesAndOnlyMarked;
    bool IsOnlyMarkedMode() => Mode == CampMode.OnlyMarked || Mode == CampMode.NoGladesAndOnlyMarked;

    public bool InDistance(Camp camp, NaturalResource res) => ResourcesService.InDistance(camp, res);

    /// <summary>
    /// A marked resource beats an unmarked one regardless of distance. Between two marked or two
    /// unmarked resources, the one nearer the camp entrance wins, and a tie keeps the current one.
    /// E.g. an unmarked current at 3 against a marked one at 10 picks the marked one, while two
    /// marked at 5 and 5 keep the current.
    /// </summary>
    ResourceCandidate GetBetter(ResourceCandidate current, NaturalResource toCheck)
    {
      if (!current.resource)
        return CreateCandidate(toCheck);
      if (current.resource.IsMarked() && !toCheck.IsMarked())
        return current;
      if (!current.resource.IsMarked() && toCheck.IsMarked())
        return CreateCandidate(toCheck);

      return GetClosest(current, toCheck);
    }

    ResourceCandidate GetClosest(ResourceCandidate current, NaturalResource toCheck)
    {
      var dist = GetDistanceTo(toCheck);
      if (current.distance <= dist)
        return current;
      return new ResourceCandidate(toCheck, dist);
    }

    ResourceCandidate CreateCandidate(NaturalResource toCheck)
    {
      return new ResourceCandidate(toCheck, GetDistanceTo(toCheck));
    }

    float GetDistanceTo(NaturalResource res)
    {
      return Vector3.Distance(camp.Entrance, res.Position);
    }
  }
}
