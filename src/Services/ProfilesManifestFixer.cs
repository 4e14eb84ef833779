/*
 * Repairs a loaded profiles manifest in place. Every ironman profile whose world seed is still 0
 * gets a seed from RNG.Int(0, maxSeed), and other profiles are left unchanged.
 */
using System.Collections.Generic;
using UnityEngine.Assertions;

namespace Rendania.Services {
    public class ProfilesManifestFixer : Serviceable {

        readonly List<ProfileData> manifest;
        
        public ProfilesManifestFixer(List<ProfileData> manifest) {
            this.manifest = manifest;
        }

        public void Fix() {
            foreach (var profileData in manifest) {
                FixProfile(profileData);
            }
        }

        void FixProfile(ProfileData data) {
            FixIronman(data);
        }

        void FixIronman(ProfileData data) {
            if (!data.isIronman) {
                return;
            }
            if (data.ironmanWorldSeed == 0) {
                data.ironmanWorldSeed = RNG.Int(0, Settings.ironmanConfig.maxSeed);
            }
        }
    }
}
