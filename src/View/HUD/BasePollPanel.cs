/*
 * Drives a HUD panel that lets a stream poll be started for one pick state and shows that poll's
 * progress. Subclasses supply the state, poll mode and option labels. The owner calls SetUp each
 * time the pick is offered. SetUp hides the panel when polling is off. Otherwise it may start a
 * poll at once, then decides whether the start button is shown. From then on, Update refreshes the
 * progress bar, status text, background and button from the poll service every frame.
 */
using Cysharp.Threading.Tasks;
using Rendania.Services;
using Rendania.Services.Twitch;
using Rendania.Model;
using TMPro;
using UnityEngine;
using DG.Tweening;

namespace Rendania.View.HUD
{
  public abstract class BasePollPanel : GameMB
  {
    [SerializeField] UnityEngine.UI.Button startVoteButton;
    [SerializeField] TMP_Text statusText;
    [SerializeField] UnityEngine.UI.Image progressBar;
    [Header("Optional")]
    [SerializeField] GameObject bg;

    protected abstract IPickState State { get; }
    protected abstract TwitchPollMode GetPollMode();
    protected abstract string[] GetOptions();
    protected virtual void PrepareForEvents() { }
    protected virtual void OnPollStarted() { }

    void Start()
    {
      StartButton();
    }

    /// <summary>
    /// Registered once in Start, so it holds across every later SetUp call.
    /// </summary>
    void StartButton()
    {
      startVoteButton.AddCallback(CreateVote);
    }

    /// <summary>
    /// Order matters: CheckForAutoPoll runs before SetUpButton. In automatic mode the poll has
    /// already started by the time button visibility is worked out, which can hide the button.
    /// </summary>
    public void SetUp()
    {
      if (!IsIntegrationActive())
      {
        SetActive(false);
        return;
      }

      CheckForAutoPoll();
      SetUpButton();
      // Called directly so the widgets match the current poll phase before the panel first becomes
      // visible, rather than a frame later.
      Update();
      SetActive(true);
    }

    void CheckForAutoPoll()
    {
      if (GetPollMode() == TwitchPollMode.Automatic && CanStartVote())
      {
        CreateVote();
      }
    }

    void SetUpButton()
    {
      startVoteButton.SetActive(CanStartVote());
    }

    bool CanStartVote() => MB.TwitchPollService.CanStartPollFor(State);

    /// <summary>
    /// The poll start is fire-and-forget. OnPollStarted and SetUpButton run at once, without
    /// waiting for the poll to be created.
    /// </summary>
    void CreateVote()
    {
      MB.TwitchPollService.StartPoolFor(State, GetOptions()).Forget();
      OnPollStarted();
      SetUpButton();
    }

    void Update()
    {
      UpdateProgressBar();
      UpdateStatusText();
      UpdateBG();
      UpdateButton();
    }

    void UpdateButton()
    {
      if (!startVoteButton.IsActiveInHierarchy()) return;

      // Checks for any active poll, not just this state's, so one running poll blocks the start
      // button on every panel.
      startVoteButton.interactable = !MB.TwitchPollService.AnyPollActive();
    }

    void UpdateProgressBar()
    {
      if (GetPollPhase() != TwitchPollPhase.InProgress)
      {
        progressBar.SetActive(false);
        return;
      }

      // The bar drains as the poll runs: a progress of 0.25 gives a fill of 0.75.
      progressBar.fillAmount = 1 - MB.TwitchPollService.GetPollProgressFor(State);
      progressBar.SetActive(true);
    }

    void UpdateStatusText()
    {
      switch (GetPollPhase())
      {
        case TwitchPollPhase.Creating:
          statusText.text = GetText("GameUI_TwitchPollPanel_Status_Creating");
          statusText.SetActive(true);
          break;

        case TwitchPollPhase.ObtainingResults:
          statusText.text = GetText("GameUI_TwitchPollPanel_Status_ObtainingResult");
          statusText.SetActive(true);
          break;

        default:
          statusText.SetActive(false);
          break;
      }
    }

    /// <summary>
    /// Counts as inactive when the mode equals the enum's default value, even if the poll system
    /// itself is active.
    /// </summary>
    bool IsIntegrationActive() => MB.TwitchPollService.IsPollSystemActive() && GetPollMode() != default(TwitchPollMode);
    TwitchPollPhase GetPollPhase() => MB.TwitchPollService.GetPhaseFor(State);

    void UpdateBG()
    {
      if (bg == null) return;

      bg.SetActive(GetPollPhase() != TwitchPollPhase.Done);
    }

    /// <summary>
    /// Builds 1-based labels, one per option of the state. With OptionsAmount 3, it passes 1, 2 and
    /// 3 through ToRoman with the text service's Roman flag.
    /// </summary>
    protected string[] GetIndexesAsOptions()
    {
      string[] options = new string[State.OptionsAmount];

      for (int i = 0; i < State.OptionsAmount; i++)
      {
        options[i] = (i + 1).ToRoman(MB.TextsService.ShouldUseRoman());
      }

      return options;
    }

    void EditorSetUp()
    {
      this.EnsureComponent(startVoteButton, out startVoteButton, "Button", 0);
      this.EnsureComponent(progressBar, out progressBar, "ProgressBar", 0);
      this.EnsureComponent(statusText, out statusText, "StatusText", 0);
    }
  }
}
