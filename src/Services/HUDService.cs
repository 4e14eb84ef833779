/*
 * Keeps one owning view per HUD part. A request hides whichever other view held that part and
 * takes the slot. A release frees the slot only when the releasing view is still its holder.
 */
using System.Collections.Generic;
using Rendania.View.UI;
using UnityEngine;

namespace Rendania.Services
{
    public class HUDService : GameService, IHUDService
    {
        private Dictionary<HUDPart, IHUDView> currentSpace = new();

        public bool IsLockedSpace(HUDPart part) => currentSpace.ContainsKey(part);

        public void RequestSpace(HUDPart part, IHUDView view)
        {
            Debug.Log($"[HUD] {view} reuesting {part}");
            // Re-requesting by the current holder skips Hide, so a view never hides itself.
            if (currentSpace.ContainsKey(part) && currentSpace[part] != view)
            {
                Debug.Log($"[HUD] {currentSpace[part]} will be hidden in {part}");
                currentSpace[part].Hide();
            }

            currentSpace[part] = view;
        }

        public void ReleaseSpace(HUDPart part, IHUDView view)
        {
            Debug.Log($"[HUD] {view} realsing {part}");
            // A late release from a view that another request has already displaced is ignored, so
            // it cannot evict the new holder.
            if (!currentSpace.ContainsKey(part) || currentSpace[part] != view) return;

            currentSpace.Remove(part);
        }
    }
}
