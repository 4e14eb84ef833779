/*
 * Owns the list of player profiles, tracks which one is current, and works out where each
 * profile's save files live on disk. Loading runs in a fixed order: the saves folder layout is
 * migrated, the manifest is read or created, it is repaired, and the most recently picked profile
 * becomes Current. The first manifest entry is the default profile; it carries shared flags such
 * as ironman unlock and ever-won, and its saves sit in the default folder rather than an id-named
 * one. Switching and clearing the current profile go through a logout that loads the transition
 * scene and then the menu.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UniRx;
using System.IO;
using UnityEngine;
using System.Linq;
using UnityEngine.Assertions;

namespace Rendania.Services {

    public class ProfilesService : Service, IProfilesService {

        public const string ManifestFileName = "Profiles.save";
        public const string DefaultProfileFolder = "DefaultProfile";

        public ProfileData Current { get; private set; }
        public List<ProfileData> Manifest { get; private set; }

        /// <summary>
        /// Emits the whole manifest after a profile is created, removed or cleared; renaming emits
        /// nothing.
        /// </summary>
        public Subject<List<ProfileData>> OnProfilesChanged { get; } = new();

        protected override IService[] GetDependencies() =>
            new IService[] { TimeService, TextsService };

        /// <summary>
        /// Order matters: GetManifestPath depends on the default folder, so the folders are
        /// migrated before SetManifest, and SetLastProfile needs a manifest that is not empty.
        /// </summary>
        protected override async UniTask OnLoading() {
            FixSavesFolderStrucutre();
            await SetManifest();
            FixManifest();
            SetLastProfile();
        }

        void FixSavesFolderStrucutre() {
            new SavesStructureFixer().Fix();
        }

        async UniTask SetManifest() {
            Manifest = await PrepareManifest();
        }

        async UniTask<List<ProfileData>> PrepareManifest() {
            if (!IsManifestStored()) {
                return CreateNewManifest();
            }
            return await LoadManifest();
        }

        /// <summary>
        /// A fresh manifest holds one entry with no id or name. It sits at index 0, so its folder
        /// comes from GetDefaultFolderPath and not from its id.
        /// </summary>
        List<ProfileData> CreateNewManifest() {
            return new List<ProfileData>() {
                new ProfileData() {
                    creationTime = TimeService.Time,
                    lastPickTime = TimeService.Time,
                    ironmanWorldSeed = GetNewIronmanSeed(),
                }
            };
        }

        /// <summary>
        /// When SavesIOService.Get yields null, for example after the player chooses to delete a
        /// corrupt file, a new one-profile manifest is built instead.
        /// </summary>
        async UniTask<List<ProfileData>> LoadManifest() {
            return await SavesIOService.Get<List<ProfileData>>(GetManifestPath(), Texts.SaveFiles.ProfilesNameKey) 
                   ?? CreateNewManifest();
        }

        void FixManifest() {
            new ProfilesManifestFixer(Manifest).Fix();
        }

        bool IsManifestStored() => File.Exists(GetManifestPath());
        string GetManifestPath() => Path.Combine(GetDefaultFolderPath(), ManifestFileName);

        void SetLastProfile() {
            Assert.IsTrue(Manifest.Count > 0, "Profile manifest is empty!");
            // Profiles added by CreateNewProfile keep lastPickTime 0 until they are picked.
            Current = Manifest.MaxBy(p => p.lastPickTime);
            // touch to make max
            Current.lastPickTime = TimeService.Time;
        }

        /// <summary>
        /// Appends a profile with a fresh GUID id. It does not become current, and the manifest is
        /// not written to disk until SaveProfiles runs.
        /// </summary>
        public void CreateNewProfile(string name, bool isIronman) {
            Manifest.Add(
                new ProfileData() {
                    id = Guid.NewGuid().ToString(),
                    name = name,
                    creationTime = TimeService.Time,
                    isIronman = isIronman,
                    isIronmanActive = isIronman,
                    ironmanWorldSeed = GetNewIronmanSeed(),
                    ironmanValidLosses = 0,
                }
            );
            DispatchChangeEvent();
        }

        int GetNewIronmanSeed() => RNG.Int(0, Settings.ironmanConfig.maxSeed);

        /// <summary>
        /// Switching to the profile that is already current fails the assertion. After the logout,
        /// SaveProfiles persists the new pick time.
        /// </summary>
        public async UniTask ChangeProfile(ProfileData profile) {
            Assert.AreNotEqual(profile, Current, $"Profile {profile.id} is already picked!");
            await PerformLogout(profile);
            SaveProfiles();
        }

        /// <summary>
        /// Destroys the meta controller and loads the transition scene before swapping Current, so
        /// the callback receives the outgoing profile while the game is in that scene. The incoming
        /// profile then gets a fresh lastPickTime and the menu is loaded for it.
        /// </summary>
        async UniTask PerformLogout(ProfileData newProfile, Action<ProfileData> transitionCallback = null) {
            Log.Info("[PROF] Perform logout");
            MetaController.DestroyController();
            await Controller.LoadTransition();
            transitionCallback?.Invoke(Current);
            newProfile.lastPickTime = TimeService.Time;
            Current = newProfile;
            await Controller.LoadMenu();
        }

        /// <summary>
        /// Removing the default profile (index 0) fails the assertion. If the profile being removed
        /// is current, Manifest.First() is picked before its files are deleted. The manifest change
        /// is not saved to disk here.
        /// </summary>
        public async UniTask RemoveProfile(ProfileData profile) {
            Assert.IsFalse(IsDefault(profile), "Default profile can't be removed!");
            if (profile == Current) {
                await ChangeProfile(Manifest.First());
            }
            RemoveProfileSaves(profile);
            Manifest.Remove(profile);
            DispatchChangeEvent();
        }

        /// <summary>
        /// Resets a profile's progress but keeps it in the manifest. For the current profile,
        /// RemoveProfileSaves is passed as the logout callback, so its saves are deleted after the
        /// meta controller is destroyed and the same profile is then loaded back into the menu.
        /// </summary>
        public async UniTask ClearProfile(ProfileData profile) {
            if (profile.isIronman) {
                ClearIronmanProfile(profile);
            }
            if (profile == Current) {
                await PerformLogout(profile, RemoveProfileSaves);
                DispatchChangeEvent();
            } else {
                RemoveProfileSaves(profile);
                DispatchChangeEvent();
            }
        }

        /// <summary>
        /// A run still in progress is first recorded as a loss, which can add a valid loss and
        /// reroll the seed. The run is then restarted as active, with its wins and end time
        /// cleared.
        /// </summary>
        void ClearIronmanProfile(ProfileData profile) {
            if (profile.isIronmanActive) {
                SetIronmanResult(profile, false);
            }
            profile.isIronmanActive = true;
            profile.ironmanResult = false;
            profile.ironmanGamesWon = 0;
            profile.ironmanEndTime = 0;
        }

        /// <summary>
        /// The default profile's folder can be the persistent data root itself, so only its three
        /// named save files are deleted. Any other profile owns a folder named by its id, which is
        /// removed whole.
        /// </summary>
        void RemoveProfileSaves(ProfileData profile) {
            if (IsDefault(profile)) {
                RemoveDefaultProfileSaves(profile);
            } else {
                RemoveAllProfileFiles(profile);
            }
        }

        void RemoveDefaultProfileSaves(ProfileData profile) {
            RemoveFile(profile, "MetaSave.save");
            RemoveFile(profile, "WorldSave.save");
            RemoveFile(profile, "Save.save");
        }

        /// <summary>
        /// A missing folder does nothing. Otherwise files are deleted one by one before the
        /// recursive folder delete.
        /// </summary>
        void RemoveAllProfileFiles(ProfileData profile) {
            if (!Directory.Exists(GetFolderPath(profile))) {
                return;
            }
            var folderInfo = new DirectoryInfo(GetFolderPath(profile));
            foreach (var file in folderInfo.GetFiles()) {
                file.Delete();
            }
            folderInfo.Delete(true);
        }

        public void RenameProfile(ProfileData profile, string newName) {
            profile.name = newName;
        }


        /// <summary>
        /// Writes the manifest as JSON. Within this class only ChangeProfile calls it.
        /// </summary>
        public void SaveProfiles() {
            JsonIO.SaveToFile(Manifest, GetManifestPath(), 3);
            Log.Info("[PROF] Profiles manifest saved!");
        }

        public string GetFolderPath() => GetFolderPath(Current);

        public string GetFolderPath(ProfileData profile) =>
            IsDefault(profile) ? GetDefaultFolderPath() : Path.Combine(GetPersistentDataPath(), profile.id);

        public string GetDefaultFolderPath() =>
            Build.HasDefaultProfileFolder()
                ? Path.Combine(GetPersistentDataPath(), DefaultProfileFolder)
                : GetPersistentDataPath();

        /// <summary>
        /// An experimental build that does not have its own app keeps its data beside the regular
        /// app by swapping the default app name for the experimental one in persistentDataPath. If
        /// that name is not in the path, Replace leaves the path unchanged.
        /// </summary>
        public string GetPersistentDataPath() {
            if (!Build.isExperimental || Build.HasSeparateExperimentalApp()) {
                return Application.persistentDataPath;
            }
            return Application.persistentDataPath.Replace(Build.GetDefaultAppName(), Build.GetExperimentalAppName());
        }

        bool FileExist(ProfileData profile, string fileName) => File.Exists(GetPathFor(profile, fileName));

        void RemoveFile(ProfileData profile, string fileName) {
            if (FileExist(profile, fileName)) {
                File.Delete(GetPathFor(profile, fileName));
            }
        }

        string GetPathFor(ProfileData profile, string fileName) => Path.Combine(GetFolderPath(profile), fileName);

        ProfileData GetDefaultProfile() => Manifest.First();

        void DispatchChangeEvent() => OnProfilesChanged.OnNext(Manifest);

        public string GetProfileDisplayName() => GetProfileDisplayName(Current);

        /// <summary>
        /// Only the default profile falls back to the localized default label when its name is
        /// empty by IsNone; other profiles show their name as stored.
        /// </summary>
        public string GetProfileDisplayName(ProfileData profile) =>
            IsDefault(profile) && profile.name.IsNone()
                ? GetText("MenuUI_ProfilesPopup_Default")
                : profile.name;

        /// <summary>
        /// Default is defined by position, so whichever profile is at index 0 of Manifest counts as
        /// default. A profile not in the manifest gives -1 and is not default.
        /// </summary>
        public bool IsDefault(ProfileData profile) => Manifest.IndexOf(profile) == 0;

        public bool IsIronmanUnlocked() {
            if (!IsIronmanEnabled()) {
                return false;
            }

            // Preview builds count as unlocked even without the default profile's flag.
            return Settings.ironmanConfig.isPreviewBuild || GetDefaultProfile().isIronmanUnlocked;
        }

        public void UnlockIronman() {
            if (!IsIronmanEnabled()) {
                Log.Warning("Ironman not aavailable yet");
                return;
            }
            GetDefaultProfile().isIronmanUnlocked = true;
        }

        public bool CanResetIronmanSeed(ProfileData profile) {
            return profile.ironmanGamesWon >= Settings.ironmanConfig.wonGamesToResetSeed;
        }

        public bool EverWonIronman() => GetDefaultProfile().ironmanEverWon;

        public void SetIronmanResult(bool hasWon) {
            SetIronmanResult(Current, hasWon);
        }

        /// <summary>
        /// Ends the run and stamps its end time. Example with wonGamesToResetSeed 3: a loss after 3
        /// wins adds a valid loss and rerolls the seed; a loss after 2 wins changes neither; a win
        /// after 3 wins rerolls the seed but adds no loss. A win is also recorded on the default
        /// profile.
        /// </summary>
        public void SetIronmanResult(ProfileData profile, bool hasWon) {
            profile.isIronmanActive = false;
            profile.ironmanResult = hasWon;
            profile.ironmanEndTime = TimeService.Time;
            if (CanResetIronmanSeed(profile) && !hasWon) {
                profile.ironmanValidLosses++;
            }
            if (CanResetIronmanSeed(profile)) {
                profile.ironmanWorldSeed = GetNewIronmanSeed();
            }
            if (hasWon) {
                GetDefaultProfile().ironmanEverWon = true;
            }
        }

        public bool IsIronmanEnabled() {
            return Settings.ironmanConfig.ironmanEnabled;
        }

        /// <summary>
        /// Preview builds add a configured number of losses to the stored count; for example, 1
        /// stored plus 2 configured returns 3.
        /// </summary>
        public int GetIronmanValidLosses(ProfileData profileData) {
            if (!Settings.ironmanConfig.isPreviewBuild) {
                return profileData.ironmanValidLosses;
            }
            return profileData.ironmanValidLosses + Settings.ironmanConfig.previewBuildInitialLosses;
        }

    }

}
