/*
 * Runs the embark screen for a playable field clicked on the world map: it sets up the difficulty
 * picker, building pick screen, field panel and marker, fades in the blend and panels, locks input
 * and zooms the camera in. Cancelling first asks the pick screen to hide, then fades out, zooms
 * out and releases input. Embark, passed to the pick screen in Show, saves the economy and town
 * name, creates game conditions, raises the embark event and starts loading a new game. The
 * embarking flag blocks both a second embark and any hide once embarking has begun.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Controller.Generator;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Tutorial;
using Rendania.Tutorial.Model;
using Rendania.View.Menu.Pick;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Ease = DG.Tweening.Ease;

namespace Rendania.WorldMap.UI {
public class EmbarkScreen : WorldMB {

    [SerializeField] BuildingsPickScreen pickScreen;
    [SerializeField] WorldFieldPanel fieldPanel;
    [SerializeField] EmbarkDifficultyPicker difficultyPicker;
    [SerializeField] DemoDifficultyPicker demoDifficultyPicker;
    [SerializeField] TMP_InputField cityNameInput;
    [SerializeField] TMP_Text biomName;
    [SerializeField] Button cancelButton;
    [SerializeField] EmbarkEarlyCycleEndMarker earlyEndMarker;
    [SerializeField] Image blend;

    [Header("Blend Animation")]
    [SerializeField] float blendDuration = 1.0f;
    [SerializeField] float blendAlpha = 0.8f;
    [SerializeField] Ease blendEase;

    [Header("Manual Refs")]
    [SerializeField] View.AnimatedPanel biomePanel;
    [SerializeField] View.AnimatedPanel[] toShow;

    [SerializeField] float zoomPos = -5;

    WorldField field;
    /// <summary>
    /// Set on the first Embark and not cleared here, so later Embark and Hide calls return early.
    /// </summary>
    bool embarking;

    #region Unity lifecycle
    void Start() {
        PrepareForEvents();
        StartButtons();
    }
    #endregion

    #region Start
    void PrepareForEvents() {
        WorldBlackboardService
            .OnPlayableFieldClicked
            .Subscribe(Show)
            .AddTo(this);

        // Re-evaluated on every tutorial phase change, so the cancel button's back handling tracks
        // whether the tutorial is active.
        TutorialService
            .Phase
            .Subscribe(_ => UpdateCancelButton())
            .AddTo(this);
    }

    void StartButtons() {
        cancelButton.AddCallback(CancelClicked);
    }
    #endregion

    #region Blackboard events
    void Show(WorldField field) {
        this.field = field;
        // The picker is set up first because the field panel below reads its picked difficulty;
        // OnDifficultyChanged then keeps the panel in step with later picks.
        GetDifficultyPicker().SetUp(field, OnDifficultyChanged);
        pickScreen.Show(field, Embark);
        fieldPanel.Show(field, GetDifficultyPicker().GetPickedDifficulty());
        earlyEndMarker.SetUp(field);
        AnimateShow();
        UpdateCancelButton();
        // Input stays locked by this screen until HideAsync releases it after the zoom out.
        InputService.LockInput(this);
        biomName.SetText(field.Biome.displayName);
        WorldBlackboardService.OnFieldPreviewShown.OnNext(field);
        WorldController.CameraController.ZoomIn(GetZoomPos(field)).Forget();
    }
    #endregion

    #region Animations
    void AnimateShow() {
        blend.SetActive(true);
        blend.DOFade(blendAlpha, blendDuration).SetEase(blendEase);
        foreach (var panel in toShow) {
            panel.Show();
        }
    }

    void AnimateHide() {
        blend.DOFade(0, blendDuration).SetEase(blendEase);
        foreach (var panel in toShow) {
            panel.Hide();
        }
        biomePanel.Hide();
    }
    #endregion

    #region UI
    Vector3 GetZoomPos(WorldField field) {
        // Keeps the field's x and y and uses the configured zoomPos as depth.
        return new Vector3(field.Position.x, field.Position.y, zoomPos);
    }

    void CancelClicked() {
        TryHide().Forget();
    }

    async UniTask TryHide() {
        // The screen closes only if the pick screen agrees to hide.
        if (await pickScreen.TryHide()) {
            Hide();
        }
    }
    #endregion

    #region Setters
    void Hide() {
        if (embarking) {
            return;
        }
        HideAsync().Forget();
    }

    async UniTask HideAsync() {
        AnimateHide();
        PlayZoomOutSound();
        DispatchHideEvents();
        await WorldController.CameraController.ZoomOut();
        // The blend is deactivated and input released only after the zoom out finishes, so the
        // fade started above plays while input stays locked.
        blend.SetActive(false);
        InputService.ReleaseInput(this);
    }

    void DispatchHideEvents() {
        WorldBlackboardService.OnFieldPreviewClosed.OnNext(field);
    }

    void DispatchEmbarkEvents() {
        WorldBlackboardService.OnEmbark.OnNext(field);
    }

    void PlayZoomOutSound() {
        SoundsManager.PlaySoundEffect(Sounds.WorldZoomOut);
    }

    void Embark() {
        if (embarking) {
            return;
        }
        embarking = true;

        SaveEmbarkEconomy();
        SaveTownName();
        CreateGameConditions();
        DispatchEmbarkEvents();

        // Requests a new game only after the conditions are created and the embark event is
        // raised.
        GameSaveService.RequestNewGame();

        Controller.LoadGame().Forget();
    }

    void SaveEmbarkEconomy() {
        WorldEmbarkService.OnEmbark(field, pickScreen.CalculateBonusPointsUsed());
    }

    void CreateGameConditions() {
        new RegularGameConditionsCreator()
            .CreateConditions(
                field.Biome,
                GetPickedCaravan(),
                GetPickedDifficulty(),
                field.CubicPos,
                GetEmbarkPointsUsed());
    }

    DifficultyModel GetPickedDifficulty() {
        return GetDifficultyPicker().GetPickedDifficulty();
    }

    void OnDifficultyChanged(DifficultyModel difficulty) {
        fieldPanel.AdjustToDifficulty(difficulty);
    }

    EmbarkCaravanState GetPickedCaravan() {
        return fieldPanel.GetPickedCaravan();
    }

    void SaveTownName() {
        field.State.name = GetPickedTownName();
        // A generated random name is marked static; a typed name is not.
        field.State.hasStaticName = !HasCustomCityName();
    }

    string GetPickedTownName() {
        if (HasCustomCityName()) {
            return cityNameInput.text;
        }
        return WorldStateService.GetRandomTownName();
    }

    bool HasCustomCityName() {
        return cityNameInput.text.IsNotNone();
    }

    int GetEmbarkPointsUsed() {
        return pickScreen.CalculatePointsUsed();
    }

    void UpdateCancelButton() {
        // The cancel button's back handling is off while the tutorial is active.
        cancelButton.GetComponent<BackableButton>().enabled = !TutorialService.IsActive();
    }
    #endregion

    #region Getters
    IEmbarkDifficultyPicker GetDifficultyPicker() {
        // Demo builds use the demo picker; both pickers are reached through the
        // IEmbarkDifficultyPicker interface.
        if (Build.isDemo) {
            return demoDifficultyPicker;
        }
        return difficultyPicker;
    }
    #endregion

    #region Editor
    void EditorSetUp() {
        this.EnsureComponent(ref pickScreen, "BuildingsPickScreen");
        this.EnsureComponent(ref fieldPanel, "WorldFieldPanel");
        this.EnsureComponent(ref difficultyPicker, "LowerPanel/Difficulty");
        this.EnsureComponent(ref demoDifficultyPicker, "LowerPanel/Difficulty");
        this.EnsureComponent(ref cancelButton, "CancelButton");
        this.EnsureComponent(ref cityNameInput, "LowerPanel/NameInputField");
        this.EnsureComponent(ref earlyEndMarker, "CancelButton/EarlyEndMarker");
        this.EnsureComponent(ref biomName, "BiomName/Text");
        this.EnsureComponent(ref blend, "Blend");
        cancelButton.SetActive(false);
        blend.SetActive(false);
    }
    #endregion

}

}
