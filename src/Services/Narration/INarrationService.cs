/*
 * Narration queries: the current NPC model and whether any important topics exist.
 */
using Rendania.Model.Narration;

namespace Rendania.Services.Narration {
  public interface INarrationService : IService {
    NPCModel GetNPC();
    bool HasAnyImportantTopics();
  }
}
