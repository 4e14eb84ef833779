/*
 * Narration event hub: subjects that carry requests for a debug topic, a dialogue or a branch.
 */
using Rendania.Model.Narration;
using UniRx;

namespace Rendania.Services.Narration {
  public interface INarrationBlackboardService : IService {
    Subject<TopicModel> OnDebugTopicRequested { get; }
    Subject<DialogueModel> OnDialogueRequested { get; }
    Subject<BranchModel> OnBranchRequested { get; }
  }
}
