// Stand-in for the Xbox platform helpers (Microsoft.Xbox.Gdk) that the project calls: no Xbox user is signed in here, so
// nothing is unlocked.
namespace Microsoft.Xbox
{
    public static class Gdk
    {
        public static class Helpers
        {
            public static void UnlockAchievement(string achievementId)
            {
            }
        }
    }
}
