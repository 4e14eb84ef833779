/*
 * Popup listing profiles in two tab groups, normal and ironman. It opens when the blackboard
 * profile request fires, rebuilding both slot lists from ProfilesService.Manifest, and rebuilds
 * them again whenever profiles change while its content object is active. The ironman tab can be
 * used only once it is unlocked, and it is selected automatically when the current profile is
 * ironman. Closing the popup saves the profiles.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Model.Configs;
using Rendania.View.Popups;
using Rendania.View.UI;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Voting
{
    public class ProfilesPopup : Popup
    {
        /// <summary>
        /// Each slot list is padded with empty slots up to these counts.
        /// </summary>
        public const int maxProfiles = 5;
        public const int maxIronmanProfiles = 3;

        [SerializeField] private TabsButton ironmanTab;
        [SerializeField] private Button ironmanTabButton;
        [SerializeField] private TMP_Text ironmanTabText;
        [SerializeField] private Button closeButton;
        [SerializeField] private Sprite[] icons;

        [SerializeField] private List<ProfileSlot> slots;
        [SerializeField] private List<IronmanProfileSlot> ironmanSlots;


        protected override void Start()
        {
            base.Start();
            PrepareForEvents();
            StartButton();
        }

        private void PrepareForEvents()
        {
            BlackboardService.ProfilesPopupRequested.Subscribe(_ => Show()).AddTo(this);
            // Filtered by WhenActive on the content object that GetMainParent returns.
            ProfilesService.OnProfilesChanged.WhenActive(GetMainParent()).Subscribe(_ => SetUpSlots()).AddTo(this);
        }

        private void StartButton()
        {
            closeButton.onClick.AddListener(Hide);
        }

        public void Show()
        {
            SetUpSlots();
            SetUpIronmanTab();
            CheckForIronmanTab().Forget();
            AnimateShow();
        }

        private async UniTaskVoid CheckForIronmanTab()
        {
            // Yields once, cancelled if the popup is destroyed, so the tab click comes after this
            // frame's setup; it is skipped when the tab is locked.
            await Tasks.Yield(GetDestroyToken());
            if (ProfilesService.Current.isIronman && ironmanTabButton.interactable)
                ironmanTab.OnClick();
        }

        private void SetUpIronmanTab()
        {
            ironmanTabButton.interactable = ProfilesService.IsIronmanUnlocked();
            ironmanTabText.text = GetText(ironmanTabButton.interactable ? Texts.Ironman : Texts.Hidden);
        }

        public override void Hide()
        {
            // Profiles are saved on every close, before the base popup hides.
            ProfilesService.SaveProfiles();
            base.Hide();
        }

        private void SetUpSlots()
        {
            SetUpMainSlots();
            SetUpIronmanSlots();
        }

        private void SetUpMainSlots()
        {
            // index counts only non-ironman profiles and picks both the slot and its icon; e.g.
            // two normal profiles fill slots 0 and 1 with icons 0 and 1, then slots 2 to 4 are set
            // empty.
            var index = 0;
            foreach (var profile in ProfilesService.Manifest)
            {
                if (profile.isIronman)
                    continue;
                this.GetOrCreate(slots, index).SetUp(profile, icons[index++]);
            }

            for (; index < maxProfiles; index++)
                this.GetOrCreate(slots, index).SetUpEmpty();
        }

        private void SetUpIronmanSlots()
        {
            // The same walk for ironman profiles, which also takes icons from index 0 and pads up
            // to three slots.
            var index = 0;
            foreach (var profile in ProfilesService.Manifest)
            {
                if (!profile.isIronman)
                    continue;
                this.GetOrCreate(ironmanSlots, index).SetUp(profile, icons[index++]);
            }

            for (; index < maxIronmanProfiles; index++)
                this.GetOrCreate(ironmanSlots, index).SetUpEmpty();
        }

        protected override GameObject GetMainParent()
        {
            return content.gameObject;
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(ironmanTab, out ironmanTab, "Content/TabsButtons/Ironman");
            this.EnsureComponent(ironmanTabButton, out ironmanTabButton, "Content/TabsButtons/Ironman/Button");
            this.EnsureComponent(ironmanTabText, out ironmanTabText, "Content/TabsButtons/Ironman/Button/Text");
            this.EnsureComponent(closeButton, out closeButton, "Content/Close");
            this.EnsureArray(slots, out slots, "Content/Main");
            this.EnsureArray(ironmanSlots, out ironmanSlots, "Content/Ironman");
        }
    }
}
