/*
 * Picks the ironman or default NPC by mode and checks whether it has an opening topic.
 */
using Rendania.Model.Narration;

namespace Rendania.Services.Narration {
	public class NarrationService : Service, INarrationService {
		public NPCModel GetNPC() => IsIronman
			? WorldController.Refs.ironmanNPC
			: WorldController.Refs.defaultNPC;

		public bool HasAnyImportantTopics() => GetNPC().FindBestOpeningTopic() != null;
	}
}
