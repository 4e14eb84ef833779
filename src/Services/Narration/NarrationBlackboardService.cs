/*
 * Holds three UniRx subjects through which narration topics, dialogues and branches are pushed and
 * subscribed to.
 */
using Rendania.Model.Narration;
using Rendania.View.HUD;
using UniRx;

namespace Rendania.Services.Narration {
	public class NarrationBlackboardService : Service, INarrationBlackboardService {
		public Subject<TopicModel> OnDebugTopicRequested { get; } = new();
		public Subject<DialogueModel> OnDialogueRequested { get; } = new();
		public Subject<BranchModel> OnBranchRequested { get; } = new();
	}
}
