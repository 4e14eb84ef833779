/*
 * Runs the folder migration that matches the build: into the DefaultProfile folder when the build
 * uses one, and out of it otherwise.
 */
namespace Rendania.Services {
    public class SavesStructureFixer : Serviceable {
        
        public void Fix() {
            // Any exception from the migration is logged and swallowed, so profile loading goes on
            // with whatever layout is on disk.
            try {
                FixProfilesFolder();
            } catch (System.Exception e) {
                Log.Error($"[SAVE] Failed to fix saves structure: {e.Message}");
                Log.Exception(e);
            }
        }

        void FixProfilesFolder() {
            if (Build.HasDefaultProfileFolder()) {
                new DefaultProfileFolderFixer().Fix();
            } else {
                new ReversedDefaultProfileFolderFixer().Fix();
            }
        }
    }
}
