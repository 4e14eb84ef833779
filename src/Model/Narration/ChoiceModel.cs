/*
 * A single narration choice pairing localized text with a transition and optional requirements. It
 * is executable only when every requirement is met and its transition can execute.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using Cysharp.Threading.Tasks;
using UniRx;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

namespace Rendania.Model.Narration {
  [Serializable]
  public class ChoiceModel : Services.Serviceable {

    [Space(20)]
    public LocaText text;
    public Transition transition;
    [AllowedNull]
    public NarrationRequirement[] requirements;

    /// <summary>
    /// Inspector label: shows the choice's text, or "= N/A =" when no text is set.
    /// </summary>
    string InspectorHeader => text.HasText ? text.Text : "= N/A =";

    public bool CanExecute() {
      return RequirementsMeet() && transition.CanExecute();
    }

    /// <summary>
    /// A null array counts as no requirements and passes. An empty array also passes, because All
    /// is true on an empty sequence.
    /// </summary>
    bool RequirementsMeet() {
      if (requirements != null) {
        return requirements.All(r => r.IsMeet());
      }
      return true;
    }

    public void Execute() {
      transition.Execute();
    }

    /// <summary>
    /// Passes the localized text through the pronoun substitution in TextsService.
    /// </summary>
    public string GetText() {
      return TextsService.GetTextWithPronouns(text.Text);
    }

  }
}
