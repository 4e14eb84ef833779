/*
 * Drives a collapsible side panel for one race. SetUp binds a RaceModel to the resolve counter,
 * the name text, the need slots, the favoring button and the other-effect slots. RestoreState then
 * reopens the panel when RacesService still records it as enabled and no tutorial is running. Show
 * and Hide slide the content between hiddenPos and shownPos and tween the background width,
 * keeping inputBlocker active while the slide runs. Both record the panel state in RacesService,
 * and Show also publishes the race on the RacePanelOpened blackboard stream, while the editor-only
 * methods snap the same fields to the hidden or shown layout without tweens.
 */
using Rendania.Characters.UI;
using Rendania.Model;
using Rendania.View.UI;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
public class RacePanel : GameMB
{
    [Header("Animations")]
    [SerializeField] private float hiddenPos = -380;
    [SerializeField] private float shownPos = -8;
    [SerializeField] private float bgHiddenWidth = 135;
    [SerializeField] private float bgShownWidth = 396.5f;
    /// <summary>
    /// Tween duration is 1 / animSpeed, so with the default 8 it is 0.125 seconds; a speed of
    /// 4 gives 0.25 seconds.
    /// </summary>
    [SerializeField] private float animSpeed = 8;
    [SerializeField] private Ease showEase = Ease.Linear;
    [SerializeField] private Ease hideEase = Ease.Linear;

    [SerializeField] private GameObject inputBlocker;

    [SerializeField] private RectTransform content;
    [SerializeField] private RectTransform bg;
    [SerializeField] private RectMask2D mask;

    [SerializeField] private Button hideButton;
    [SerializeField] private FavoringButton favoringButton;
    [SerializeField] private TMP_Text nameText;
    [SerializeField] private RaceResolveCounter resolveCounter;
    [SerializeField] private RaceNeedSlot[] needsSlots;
    [SerializeField] private RaceOtherEffectsSlot[] othersSlots;

    RaceModel race;

    void Start()
    {
        SetUpButtons();
    }

    void SetUpButtons()
    {
        hideButton.onClick.AddListener(Hide);
    }

    /// <summary>
    /// The race is stored before the child setups, which all read it, and RestoreState runs last so
    /// that a restored Show opens a panel whose widgets are already bound.
    /// </summary>
    public void SetUp(RaceModel race, Transform topEdgeAnchor)
    {
        this.race = race;

        SetUpCounter();
        SetUpNameText();
        SetUpNeedsSlots();
        SetUpFavoringButton();
        SetUpOthersSlots(topEdgeAnchor);

        RestoreState();
    }

    void SetUpFavoringButton()
    {
        favoringButton.SetUp(race);
    }

    void SetUpCounter()
    {
        resolveCounter.SetUp(race);
    }

    void SetUpNameText()
    {
        nameText.text = race.pluralName.Text;
    }

    void SetUpNeedsSlots()
    {
        int usedSlots = 0;
        // Only visible needs take a slot, packed from index 0, so needsSlots must have at least as
        // many entries as there are visible needs or the indexing throws.
        foreach (NeedModel need in race.needs)
        {
            if (!need.isVisible)
                continue;
            
            needsSlots[usedSlots++].SetUp(race, need);
        }

        // usedSlots ends as the count of filled slots, e.g. 3 visible needs give 3, and that count
        // is handed to HideRest together with the slot array.
        this.HideRest(needsSlots, usedSlots);
    }

    void SetUpOthersSlots(Transform topEdgeAnchor) 
    {
        foreach (RaceOtherEffectsSlot slot in othersSlots)
            slot.SetUp(race, topEdgeAnchor);
    }

    /// <summary>
    /// The panel stays closed while the tutorial service is active, and otherwise opens only if
    /// RacesService reports it as enabled for this race, as recorded by an earlier Show.
    /// </summary>
    void RestoreState()
    {
        if (MB.TutorialService.IsActive())
        {
            return;
        }
        
        if (!RacesService.IsPanelEnabledFor(race))
        {
            return;
        }

        Show();
    }

    public void Show()
    {
        AnimateShow();
        CallShowEvents();
        SetAsShown();

        SetActive(true);
    }

    void AnimateShow()
    {
        OnShowStarted();

        // Content is snapped to hiddenPos first so every show slides the full distance, -380 to -8
        // with the defaults, while the background width tween starts from whatever width it
        // currently has.
        content.anchoredPosition = new Vector2(hiddenPos, content.anchoredPosition.y);
        content.DOAnchorPosX(shownPos, 1 / animSpeed).SetEase(showEase).OnComplete(OnShowCompleted);
        bg.DOSizeDelta(new Vector2(bgShownWidth, bg.sizeDelta.y), 1 / animSpeed).SetEase(showEase);
    }

    public void Hide()
    {
        // The closed state is recorded before the animation, and the object is only deactivated in
        // OnHideCompleted so the slide-out stays visible.
        SetAsHidden();

        OnHideStarted();

        content.anchoredPosition = new Vector2(shownPos, content.anchoredPosition.y);
        content.DOAnchorPosX(hiddenPos, 1 / animSpeed).SetEase(hideEase).OnComplete(OnHideCompleted);
        bg.DOSizeDelta(new Vector2(bgHiddenWidth, bg.sizeDelta.y), 1 / animSpeed).SetEase(hideEase);
    }

    private void OnHideStarted()
    {
        // The mask enabled here stays on through a following show until OnShowCompleted turns it
        // off, so content is clipped whenever it slides.
        mask.enabled = true;
        inputBlocker.SetActive(true);
    }

    private void OnShowStarted()
    {
        inputBlocker.SetActive(true);
    }

    private void OnShowCompleted()
    {
        mask.enabled = false;
        inputBlocker.SetActive(false);
    }

    private void OnHideCompleted()
    {
        SetActive(false);
    }

    void CallShowEvents()
    {
        GameBlackboardService.RacePanelOpened.OnNext(race);
    }

    void SetAsShown()
    {
        RacesService.SetPanelEnabled(race);
    }

    void SetAsHidden()
    {
        RacesService.SetPanelDisabled(race);
    }

    #region EDITOR ONLY
    void EditorSetUp()
    {
        this.EnsureComponent(mask, out mask, "Mask", defaultSiblingIndex: 0);
        this.EnsureComponent(content, out content, "Mask/Content", defaultSiblingIndex: 0);

        this.EnsureComponent(hideButton, out hideButton, "Mask/Content/HideButton", defaultSiblingIndex: 0);
        this.EnsureComponent(favoringButton, out favoringButton, "Mask/Content/FavoringButton", defaultSiblingIndex: 0);
        this.EnsureComponent(nameText, out nameText, "Mask/Content/NameText", defaultSiblingIndex: 0);
        this.EnsureComponent(resolveCounter, out resolveCounter, "Mask/Content/ResolveImpactCounter", defaultSiblingIndex: 0);
        EnsureComponent(inputBlocker, out inputBlocker, "InputBlocker", 0);

        this.EnsureArray(othersSlots, out othersSlots, null, 0);
        this.EnsureArray(needsSlots, out needsSlots, "Mask/Content/NeedsEffectsSlots", defaultSiblingIndex: 0);

        content.anchoredPosition = new Vector2(hiddenPos, content.anchoredPosition.y);
        bg.SetWidth(bgHiddenWidth);

        mask.enabled = true;
        SetActive(false);
    }

    void EditorShow()
    {
        content.anchoredPosition = new Vector2(shownPos, content.anchoredPosition.y);
        bg.SetWidth(bgShownWidth);

        mask.enabled = false;
        SetActive(true);
    }
    #endregion
}
}
