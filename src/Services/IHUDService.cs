/*
 * Shares HUD areas: a view requests and releases a HUDPart, and callers can ask whether a part is
 * locked.
 */
using Rendania.View.UI;
using UnityEngine;

namespace Rendania.Services
{
    public interface IHUDService : IService
    {
        bool IsLockedSpace(HUDPart part);
        void RequestSpace(HUDPart part, IHUDView view);
        void ReleaseSpace(HUDPart part, IHUDView view);
    }
}
