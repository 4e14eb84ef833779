/*
 * A narration node that shows one line of dialogue with a pose and an optional sound. It may carry
 * an optional transition to run after the line.
 */
using UnityEngine;
using UnityEngine.Assertions;
using Cysharp.Threading.Tasks;
using UniRx;
using Rendania.Model.Sound;

namespace Rendania.Model.Narration {
  [CreateAssetMenu(menuName = "Rendania/Narration/Dialogue")]
  public class DialogueModel : NarrationModelObject {

    public PoseType pose;
    public LocaText text;
    [AllowedNull]
    public SoundRef sound;
    [AllowedNull]
    public Transition transition;

    public bool HasTransition => transition != null;

    /// <summary>
    /// Dialogue nodes can always be entered, with no requirement check.
    /// </summary>
    public override bool CanTransitionTo() {
      return true;
    } 

    /// <summary>
    /// Showing the dialogue is left to whatever listens on OnDialogueRequested.
    /// </summary>
    public override void OnTransition() {
      NarrationBlackboardService.OnDialogueRequested.OnNext(this);
    }

    /// <summary>
    /// Asserts a transition exists, so callers should check HasTransition first, since the field
    /// may be null.
    /// </summary>
    public void ExecuteTransition() {
      Assert.IsNotNull(transition, $"{Name} has no transition!");
      transition.Execute();
    }

    public string GetText() {
      return TextsService.GetTextWithPronouns(text.Text);
    }

  }
}
