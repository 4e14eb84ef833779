/*
 * Options panel for the Twitch integration. Each time it is enabled, it reloads the toggles,
 * number fields, poll-mode dropdowns, user name and section visibility from TwitchPrefsService and
 * TwitchService, then raises TwitchOptionsEnabled. Each time it is disabled, it saves the prefs
 * and raises TwitchOptionsDisabled. Child controls write straight into the prefs' reactive
 * properties, so edits apply at once and are saved when the panel closes. Login and logout call
 * TwitchService and then redraw the name and sections; reset restores the prefs and reloads the
 * controls.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.Model.Configs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.GameMenu
{
  public class TwitchOptionsPanel : MB
  {
    // Auth
    [SerializeField] GameObject loginContent;
    [SerializeField] GameObject logoutContent;
    // General
    [SerializeField] GameObject generalContent;
    // Chat Game
    [SerializeField] GameObject chatGameContent;
    // Polls
    [SerializeField] GameObject pollsContent;
    [SerializeField] GameObject pollsLockedContent;

    // Auth
    [SerializeField] Button loginButton;
    [SerializeField] Button logoutButton;
    // General
    [SerializeField] TMP_Text userDisplayName;
    [SerializeField] ToggleButton AutoLogin;
    // Polls
    [SerializeField] ToggleButton ChannelPointsVotingEnabled;
    [SerializeField] ReactiveInputFieldInt ChannelPointPerVote;
    [SerializeField] ReactiveInputFieldInt PollsSecDuration;
    [SerializeField] PollModeDropdown CornerstonesPollMode;
    [SerializeField] PollModeDropdown BlueprintsPollMode;
    [SerializeField] PollModeDropdown OrdersPollMode;
    [SerializeField] PollModeDropdown NewcomersPollMode;
    [SerializeField] PollModeDropdown CaravanPollMode;
    // ChatGame
    [SerializeField] ReactiveInputFieldInt ChatActorCooldownOnDeath;
    [SerializeField] ReactiveInputFieldInt ChatActionCooldown;
    [SerializeField] TwitchChatGameToggle ChatGameToggle;
    [SerializeField] ToggleButton ForestFactionEnabled;
    [SerializeField] ToggleButton TownFactionEnabled;
    [SerializeField] ToggleButton LocalizeChatCommands;

    [SerializeField] Button resetButton;

    /// <summary>
    /// Limits for the number fields come from the global settings' Twitch config.
    /// </summary>
    TwitchConfig Config => Settings.twitchConfig;

    void Start()
    {
      StartButons();
    }

    void StartButons()
    {
      loginButton.AddCallback(LogInClicked);
      logoutButton.AddCallback(LogOutClicked);
      resetButton.AddCallback(ResetPrefs);
    }

    /// <summary>
    /// Runs on every opening, so the controls show the current prefs and not the values from the
    /// last visit.
    /// </summary>
    void OnEnable()
    {
      SetUp();
      DispatchEnabledEvent();
    }

    void OnDisable()
    {
      // Prefs are saved before the disabled event is raised.
      SavePrefs();
      DispatchDisabledEvent();
    }

    void SetUp()
    {
      SetUpToggles();
      SetUpInputFields();
      SetUpDropdowns();
      SetUpUserName();
      SetUpChatToggle();

      SetUpContent();
    }

    private void SetUpToggles()
    {
      // Each toggle starts from the stored value and writes back with SetValueAndForceNotify, so
      // subscribers hear every click.
      AutoLogin.SetUp(TwitchPrefsService.AutoLogin.Value, TwitchPrefsService.AutoLogin.SetValueAndForceNotify);

      ChannelPointsVotingEnabled.SetUp(TwitchPrefsService.ChannelPointsVotingEnabled.Value, TwitchPrefsService.ChannelPointsVotingEnabled.SetValueAndForceNotify);

      LocalizeChatCommands.SetUp(TwitchPrefsService.LocalizeChatCommands.Value, TwitchPrefsService.LocalizeChatCommands.SetValueAndForceNotify);

      ForestFactionEnabled.SetUp(TwitchPrefsService.ForestFactionEnabled.Value, TwitchPrefsService.ForestFactionEnabled.SetValueAndForceNotify);
      TownFactionEnabled.SetUp(TwitchPrefsService.TownFactionEnabled.Value, TwitchPrefsService.TownFactionEnabled.SetValueAndForceNotify);
    }

    void SetUpInputFields()
    {
      // Each field clamps entries to its config range, e.g. channel points per vote between
      // minChannelPointsPerVote and maxChannelPointsPerVote.
      ChannelPointPerVote.SetUp(TwitchPrefsService.ChannelPointPerVote, Config.minChannelPointsPerVote, Config.maxChannelPointsPerVote);
      PollsSecDuration.SetUp(TwitchPrefsService.PollsSecDuration, Config.minPollDuration, Config.maxPollDuration);

      ChatActorCooldownOnDeath.SetUp(TwitchPrefsService.ChatActorCooldownOnDeath, Config.ChatActorCooldownOnDeathMin, Config.ChatActorCooldownOnDeathMax);
      ChatActionCooldown.SetUp(TwitchPrefsService.ChatActionCooldown, Config.ChatActionCooldownMin, Config.ChatActionCooldownMax);
    }

    void SetUpDropdowns()
    {
      // Each dropdown rebuilds its options and selection from the pref it is given.
      CornerstonesPollMode.SetUp(TwitchPrefsService.CornerstonesPollMode);
      BlueprintsPollMode.SetUp(TwitchPrefsService.BlueprintsPollMode);
      OrdersPollMode.SetUp(TwitchPrefsService.OrdersPollMode);
      NewcomersPollMode.SetUp(TwitchPrefsService.NewcomersPollMode);
      CaravanPollMode.SetUp(TwitchPrefsService.CaravanPollMode);
    }

    private void SetUpUserName()
    {
      // When logged out, the name text is left as it was; SetUpContent hides the general section
      // that holds it.
      if (!TwitchService.IsLoggedIn.Value)
        return;

      userDisplayName.text = TwitchService.Broadcaster.displayName;
    }

    private void SetUpChatToggle()
    {
      ChatGameToggle.SetUp();
    }

    void SetUpContent()
    {
      // IsLoggedIn is read once, so every section uses the same state.
      bool isLoggedIn = TwitchService.IsLoggedIn.Value;

      loginContent.SetActive(!isLoggedIn);
      logoutContent.SetActive(isLoggedIn);

      generalContent.SetActive(isLoggedIn);
      chatGameContent.SetActive(isLoggedIn);
      pollsContent.SetActive(isLoggedIn);
      // The locked overlay sits on the polls section, which stays active, and appears only when
      // logged in while TwitchService reports that polls cannot be used.
      pollsLockedContent.SetActive(isLoggedIn && !TwitchService.CanUsePolls());
    }

    void LogInClicked()
    {
      LogInAsync().Forget();
    }

    /// <summary>
    /// The login button is disabled while the login awaits, so attempts cannot overlap, and the
    /// finally block enables it again even if LogIn throws; after a throw the name and sections are
    /// not refreshed.
    /// </summary>
    async UniTaskVoid LogInAsync()
    {
      loginButton.interactable = false;
      try
      {
        await TwitchService.LogIn();
        SetUpUserName();
        SetUpContent();
      }
      finally
      {
        loginButton.interactable = true;
      }
    }

    void LogOutClicked()
    {
      // LogOut is not awaited, so the sections switch back to the login view at once.
      TwitchService.LogOut();
      SetUpContent();
    }

    void DispatchEnabledEvent()
    {
      // Raised on every enable, including the first, after all controls have been filled.
      BlackboardService.TwitchOptionsEnabled.OnNext();
    }

    void DispatchDisabledEvent()
    {
      BlackboardService.TwitchOptionsDisabled.OnNext();
    }

    void SavePrefs()
    {
      TwitchPrefsService.Save();
    }

    void ResetPrefs()
    {
      // After the reset, SetUp reloads every control so the panel shows the restored values;
      // disabling the panel then saves them.
      TwitchPrefsService.Reset();
      SetUp();
    }

    void EditorSetUp()
    {
      this.EnsureComponent(resetButton, out resetButton, "Buttons/Reset");

      EnsureComponent(loginContent, out loginContent, AuthPath);
      EnsureComponent(logoutContent, out logoutContent, AuthInPath);

      EnsureComponent(generalContent, out generalContent, GeneralPath);

      EnsureComponent(chatGameContent, out chatGameContent, ChatGamePath);

      EnsureComponent(pollsContent, out pollsContent, PollsPath);
      EnsureComponent(pollsLockedContent, out pollsLockedContent, $"{PollsPath}/LockedBlend");

      this.EnsureComponent(loginButton, out loginButton, $"{AuthPath}/LoginButton");
      this.EnsureComponent(logoutButton, out logoutButton, $"{AuthInPath}/LogoutButton");

      this.EnsureComponent(userDisplayName, out userDisplayName, $"{GeneralPath}/User/Value");
      this.EnsureComponent(AutoLogin, out AutoLogin, $"{GeneralPath}/AutoLogin");

      this.EnsureComponent(ChannelPointsVotingEnabled, out ChannelPointsVotingEnabled, $"{PollsPath}/ChannelPointsVotingEnabled");

      this.EnsureComponent(ChannelPointPerVote, out ChannelPointPerVote, $"{PollsPath}/ChannelPointPerVote");

      this.EnsureComponent(PollsSecDuration, out PollsSecDuration, $"{PollsPath}/PollsSecDuration");

      this.EnsureComponent(CornerstonesPollMode, out CornerstonesPollMode, $"{PollsPath}/CornerstonesPollMode");
      this.EnsureComponent(BlueprintsPollMode, out BlueprintsPollMode, $"{PollsPath}/BlueprintsPollMode");
      this.EnsureComponent(OrdersPollMode, out OrdersPollMode, $"{PollsPath}/OrdersPollMode");
      this.EnsureComponent(NewcomersPollMode, out NewcomersPollMode, $"{PollsPath}/NewcomersPollMode");
      this.EnsureComponent(CaravanPollMode, out CaravanPollMode, $"{PollsPath}/CaravanPollMode");

      this.EnsureComponent(ChatGameToggle, out ChatGameToggle, $"{ChatGamePath}/ChatGameEnabled");
      this.EnsureComponent(ForestFactionEnabled, out ForestFactionEnabled, $"{ChatGamePath}/{nameof(ForestFactionEnabled)}");
      this.EnsureComponent(TownFactionEnabled, out TownFactionEnabled, $"{ChatGamePath}/{nameof(TownFactionEnabled)}");
      this.EnsureComponent(LocalizeChatCommands, out LocalizeChatCommands, $"{ChatGamePath}/{nameof(LocalizeChatCommands)}");

      this.EnsureComponent(ChatActorCooldownOnDeath, out ChatActorCooldownOnDeath, $"{ChatGamePath}/ChatActorCooldownOnDeath");
      this.EnsureComponent(ChatActionCooldown, out ChatActionCooldown, $"{ChatGamePath}/ChatActionCooldown");
    }

    /// <summary>
    /// Hierarchy roots of each section, shared by the EditorSetUp lookups.
    /// </summary>
    string AuthPath => "Scroll View/Viewport/Content/AuthSection";
    string AuthInPath => "Scroll View/Viewport/Content/AuthInSection";

    string GeneralPath => "Scroll View/Viewport/Content/GeneralSection";

    string PollsPath => "Scroll View/Viewport/Content/PollsSection";

    string ChatGamePath => "Scroll View/Viewport/Content/ChatGameSection";
  }

}
