/*
 * One row of the profiles popup, showing either a saved profile or an empty placeholder. Start
 * wires the buttons, name field and remove tooltip once; SetUp or SetUpEmpty then fill the row and
 * can be called again whenever the popup refreshes. Each control forwards the held profile to
 * ProfilesService to create, pick or rename it, or to remove or clear it after a confirmation
 * popup. Subclasses adjust behaviour through CreateAsIronman, IsPickable, the new-profile prefix,
 * the clear text and SwitchContent.
 */
using System;
using System.Linq;
using Rendania.Services;
using Cysharp.Threading.Tasks;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Voting
{
    public class ProfileSlot : MB
    {
        [SerializeField] private Button newButton;
        [SerializeField] private Button pickButton;
        [SerializeField] private Button removeButton;
        [SerializeField] private Button clearButton;
        [SerializeField] private TMP_Text emptyText;
        [SerializeField] private TMP_Text dateText;
        [SerializeField] private TMP_InputField nameInput;
        [SerializeField] private SimpleTooltipRemoteTrigger tooltipTrigger;
        [SerializeField] private Image icon;

        /// <summary>
        /// Null while the row is empty: set by SetUp and cleared by SetUpEmpty.
        /// </summary>
        protected ProfileData profile;

        /// <summary>
        /// When true, new profiles are created as ironman, numbering counts only ironman profiles,
        /// and the remove button stays hidden.
        /// </summary>
        protected virtual bool CreateAsIronman => false;


        protected virtual void Start()
        {
            StartButtons();
            StartInputField();
            StartTooltipTrigger();
        }

        private void StartButtons()
        {
            newButton.AddCallback(CreateProfile);
            pickButton.AddCallback(PickProfile);
            // The confirmation is async, so Forget starts it without awaiting and the click
            // handler returns at once.
            removeButton.AddCallback(() => RemoveProfile().Forget());
            clearButton.AddCallback(() => ClearProfile().Forget());
        }

        private void StartInputField()
        {
            nameInput.onEndEdit.AddListener(RenameProfile);
        }

        private void StartTooltipTrigger()
        {
            tooltipTrigger.SetUp(GetRemoveTooltipDesc);
        }

        /// <summary>
        /// profile must be assigned before the name, date and button helpers run, because each of
        /// them reads it.
        /// </summary>
        public virtual void SetUp(ProfileData profile, Sprite sprite)
        {
            this.profile = profile;
            SetUpName();
            SetUpDate();
            SetUpIcon(sprite);
            SetUpButtons();
            SwitchContent(true);
            SetActive(true);
        }

        public void SetUpEmpty()
        {
            profile = null;
            SwitchContent(false);
            SetActive(true);
        }

        private void SetUpIcon(Sprite sprite)
        {
            icon.sprite = sprite;
        }

        private void SetUpDate()
        {
            // creationTime is in milliseconds and is converted to local time before formatting.
            dateText.text = RichTextService.FormatDate(TimeService.MsToLocalDateTime(profile.creationTime), "dd MMM yyy HH':'mm");
        }

        private void SetUpName()
        {
            nameInput.text = ProfilesService.GetProfileDisplayName(profile);
        }

        private void SetUpButtons()
        {
            // The default profile cannot be removed; its disabled button gets the greyscale
            // material, while a removable one resets to the default material.
            removeButton.interactable = !ProfilesService.IsDefault(profile);
            removeButton.targetGraphic.material = removeButton.interactable ? null : Prefabs.UIGreyscaleMaterial;
            pickButton.interactable = IsPickable();
        }

        protected virtual bool IsPickable()
        {
            return true;
        }

        private void CreateProfile()
        {
            // The name is the prefix plus one more than the count of profiles of the same kind;
            // e.g. with two non-ironman profiles and the default prefix it becomes "#3".
            ProfilesService.CreateNewProfile($"{GetNewProfilePrefix()}{CountProfiles() + 1}", CreateAsIronman);
        }

        protected virtual string GetNewProfilePrefix()
        {
            return "#";
        }

        private int CountProfiles()
        {
            return ProfilesService.Manifest.Count(d => d.isIronman == CreateAsIronman);
        }

        private void PickProfile()
        {
            ProfilesService.ChangeProfile(profile);
        }

        /// <summary>
        /// Removal happens only if the player confirms; the service call is itself async and is not
        /// awaited.
        /// </summary>
        private async UniTaskVoid RemoveProfile()
        {
            if (await GetDecisionPopup().Show(GetRemovePopupHeader(), GetRemovePopupDesc()))
            {
                ProfilesService.RemoveProfile(profile).Forget();
            }
        }

        private string GetRemovePopupHeader()
        {
            return GetText("GameUI_GameMenu_RemoveProfile_PopupHeader", ProfilesService.GetProfileDisplayName(profile));
        }

        private string GetRemovePopupDesc()
        {
            return GetText("GameUI_GameMenu_ResetProgress_PopupDesc", ProfilesService.GetProfileDisplayName(profile));
        }

        private async UniTaskVoid ClearProfile()
        {
            if (await GetDecisionPopup().Show(GetClearPopupHeader(), GetClearPopupDesc()))
            {
                ProfilesService.ClearProfile(profile).Forget();
            }
        }

        private string GetClearPopupHeader()
        {
            return GetText("GameUI_GameMenu_ResetProgress_PopupHeader");
        }

        protected virtual string GetClearPopupDesc()
        {
            return GetText("GameUI_GameMenu_ResetProgress_PopupDesc", ProfilesService.GetProfileDisplayName(profile));
        }

        /// <summary>
        /// Runs when editing ends: an unchanged name does nothing, an input that IsNone accepts
        /// restores the stored name in the field, and anything else is passed to the service.
        /// </summary>
        private void RenameProfile(string input)
        {
            if (input == profile.name)
                return;
            if (input.IsNone())
            {
                nameInput.text = profile.name;
                return;
            }
            
            ProfilesService.RenameProfile(profile, input);
        }

        /// <summary>
        /// newButton is disabled as a component rather than hidden, so on a filled row it stays
        /// visible but ignores clicks; pickButton shows only on a filled row that is not the
        /// current profile.
        /// </summary>
        protected virtual void SwitchContent(bool hasProfile)
        {
            newButton.enabled = !hasProfile;
            emptyText.SetActive(!hasProfile);
            removeButton.SetActive(hasProfile && !CreateAsIronman);
            clearButton.SetActive(hasProfile);
            dateText.SetActive(hasProfile);
            nameInput.SetActive(hasProfile);
            icon.SetParentActive(hasProfile);
            pickButton.SetActive(ShouldPickButtonBeActive());
        }

        /// <summary>
        /// Handed to the tooltip as a delegate, so each call picks its text from whatever profile
        /// the row holds at that moment.
        /// </summary>
        private string GetRemoveTooltipDesc()
        {
            return ProfilesService.IsDefault(profile) ? GetText("MenuUI_ProfilesPopup_RemoveButton_DefaultTooltip") : GetText("MenuUI_ProfilesPopup_RemoveButton_Tooltip");
        }

        private bool ShouldPickButtonBeActive()
        {
            if (profile == null)
                return false;
            return profile != ProfilesService.Current;
        }

        /// <summary>
        /// Resolves serialized references by child name; the tooltip trigger is looked up on the
        /// same "Remove" child as the remove button.
        /// </summary>
        protected virtual void EditorSetUp()
        {
            this.EnsureComponent(newButton, out newButton);
            this.EnsureComponent(pickButton, out pickButton, "Pick");
            this.EnsureComponent(removeButton, out removeButton, "Remove");
            this.EnsureComponent(tooltipTrigger, out tooltipTrigger, "Remove");
            this.EnsureComponent(clearButton, out clearButton, "Clear");
            this.EnsureComponent(emptyText, out emptyText, "EmptyText");
            this.EnsureComponent(dateText, out dateText, "Date");
            this.EnsureComponent(nameInput, out nameInput, "Name");
            this.EnsureComponent(icon, out icon, "Name");
        }
    }
}
