/*
 * Carries the reached level and a completion source that the popup completes when it is closed.
 */
using Cysharp.Threading.Tasks;

namespace Rendania.View.HUD {
    public class LevelUpPopupRequest {
        public int level;
        public UniTaskCompletionSource task;

        public LevelUpPopupRequest(int level, UniTaskCompletionSource task) {
            this.level = level;
            this.task = task;
        }
    }
}
