/*
 * Declares platform hooks: readiness, achievement unlocking and its interval, handheld detection,
 * wishlisting and an on-screen keyboard request.
 */
namespace Rendania.Services {
	public interface IPlatformService : IService {
		bool IsReady { get; }
		float AchivUnlockInterval { get; }
		bool IsHandheldDevice();
		void UnlockAchievement(string achievementId);
		void Wishlist();
		void ShowInputKeyboard(ExternalKeyboardType type, ExternalKeyboardPosition position);
	}
}
