/*
 * Narration actions run against an owning node. SetTagAction adds a tag's name to the persistent
 * narration tag list.
 */
using Rendania.Model.State;
using System;
using UnityEngine;

namespace Rendania.Model.Narration {
  public abstract class NarrationAction : Services.Serviceable {
    public abstract void Execute(NarrationModelObject owner);
  }

  public class SetTagAction : NarrationAction {

    [SerializeField] ModelTag tag;

    /// <summary>
    /// Adds the tag only if it is absent, so repeated runs don't add duplicates. The owner argument
    /// is not used.
    /// </summary>
    public override void Execute(NarrationModelObject owner) {
      if (!MetaStateService.Narration.tags.Contains(tag.Name)) {
        MetaStateService.Narration.tags.Add(tag.Name);
      }
    }
  }
}
