/*
 * A narration node that offers a set of choices. It can be entered only while at least one choice
 * is executable, and entering it publishes the branch on the narration blackboard.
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
  [CreateAssetMenu(menuName = "Rendania/Narration/Branch")]
  public class BranchModel : NarrationModelObject {

    /// <summary>
    /// Skipped by Unity's serializer but stored through Odin serialization, which allows the array
    /// of ChoiceModel objects.
    /// </summary>
    [NonSerialized]
    [HeaderAttribute("CHOICES")]
    [OdinSerialize]
    public ChoiceModel[] choices;

    /// <summary>
    /// False for an empty choices array, because Any finds nothing.
    /// </summary>
    public override bool CanTransitionTo() {
      return choices.Any(c => c.CanExecute());
    }

    public override void OnTransition() {
      NarrationBlackboardService.OnBranchRequested.OnNext(this);
    }

  }
}
