/*
 * Base for home decoration views: subclasses build themselves in SetUp and check whether a
 * decoration is unlocked through the meta perks service.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Narration.UI {
public abstract class BaseHomeDecoration : WorldMB {

    public abstract void SetUp();

    protected bool IsUnlocked(WorldMap.CapitalHomeDecorationModel model)
        => MB.MetaPerksService.IsHomeDecorationUnlocked(model);
}
}
