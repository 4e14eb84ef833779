/*
 * Base behaviour for a HUD popup. Showing activates the main object, fades an optional blend
 * image, slides the content down from above, plays a sound, claims HUD space and can pause game
 * time; Hide undoes these steps. Subclasses call AnimateShow and may override Hide, GetMainParent
 * and GetShowSound. The saved content position and the paused flag carry state from one show to
 * the next hide or show.
 */
using DG.Tweening;
using Rendania.Model;
using Rendania.Model.Sound;
using Rendania.Services;
using Rendania.View.UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups
{
  public abstract class Popup : GameMB, IHUDView
  {
    [SerializeField] bool autoPause;
    [SerializeField] bool blendClickable = true;
    [SerializeField] float posAnimDelay = .1f;
    [SerializeField] protected float posAnimDuration = .5f;
    [SerializeField] Ease posAnimEase = Ease.OutQuint;
    [SerializeField] Ease blendAnimEase = Ease.OutSine;
    [SerializeField] float blendAnimSpeed = 3;

    [SerializeField] Button blendButton;
    [SerializeField] protected RectTransform content;

    [Header("Popup Settings")]
    [SerializeField] bool requestSpace;

    [Header("Content Anim")]
    [SerializeField] bool noAnimation;

    [Header("Blend Anim - optional")]
    [SerializeField] Image blend;

    /// <summary>
    /// True only when this popup did the pausing itself, so Hide never unpauses time that something
    /// else paused.
    /// </summary>
    bool paused;

    /// <summary>
    /// The content's resting Y is captured once, on the first show that animates content, so later
    /// shows slide back to that spot rather than to a position left mid-tween.
    /// </summary>
    bool initialPosSaved;
    float initialPosY;

    protected virtual void Start()
    {
      SetUpBlendButton();
    }

    void SetUpBlendButton()
    {
      if (blendButton == null)
        return;

      // Clicking the backdrop closes the popup, and the subscription ends with this component.
      blendButton.OnClickAsObservable().Subscribe(Hide).AddTo(this);
      blendButton.transition = Selectable.Transition.None;
      blendButton.interactable = blendClickable;
    }

    protected void AnimateShow() => AnimateShow(true);
    protected void AnimateShow(bool playShowAnim)
    {
      RequestSpace();
      AnimateBlend(playShowAnim);
      AnimateContent(playShowAnim);

      PlayShowSound(playShowAnim);

      TryToPause();

      GetMainParent().SetActive(true);
    }
    void AnimateBlend(bool playShowAnim)
    {
      if (blend == null)
        return;

      blend.SetActive(true);
      if (!playShowAnim)
      {
        blend.color = MB.Prefabs.popupBlendColor;
        return;
      }

      blend.color = MB.Prefabs.popupInitialBlendColor;
      // The fade time is the reciprocal of the speed, so a speed of 3 gives about 0.33 seconds.
      blend.DOColor(MB.Prefabs.popupBlendColor, 1 / blendAnimSpeed).SetEase(blendAnimEase);
    }
    void AnimateContent(bool playShowAnim)
    {
      if (noAnimation)
        return;

      if (!initialPosSaved)
      {
        initialPosY = content.anchoredPosition.y;
        initialPosSaved = true;
      }

      if (!playShowAnim)
      {
        content.SetAnchoredY(initialPosY);
        return;
      }

      // Content starts 1080 units above its resting Y and eases down; with a resting Y of 0 it
      // moves from 1080 to 0.
      content.anchoredPosition = new Vector2(content.anchoredPosition.x, initialPosY + 1080);
      content.DOAnchorPosY(initialPosY, posAnimDuration)
        .SetDelay(.01f)
        .SetDelay(posAnimDelay)
        .SetEase(posAnimEase);
    }

    public virtual void Hide()
    {
      TryToUnpause();
      ReleaseSpace();
      blend?.SetActive(false);
      GetMainParent().SetActive(false);
    }

    void PlayShowSound(bool playShowAnim)
    {
      if (!playShowAnim)
        return;

      MB.SoundsManager.PlaySoundEffect(GetShowSound());
    }

    protected virtual GameObject GetMainParent() => gameObject;
    protected virtual SoundModel GetShowSound() => MB.Sounds.PopupShow;

    void TryToPause()
    {
      if (!autoPause || !IsGameActive)
        return;

      // Pauses only when the game is active and time is running; if time was already paused,
      // paused stays false.
      paused = !TimeScaleService.IsPaused();
      if (paused)
        TimeScaleService.Pause(false);
    }
    void TryToUnpause()
    {
      if (!autoPause || !paused)
        return;

      TimeScaleService.Unpause(false);
    }
    /// <summary>
    /// Time until the content finishes sliding in, e.g. 0.1 + 0.5 = 0.6 seconds with the defaults.
    /// </summary>
    protected float GetShowingDuration() => posAnimDelay + posAnimDuration;
    protected bool IsShown() => GetMainParent().activeSelf;

    /// <summary>
    /// The popups service is told on every show, but full HUD space is claimed only when
    /// requestSpace is set; ReleaseSpace mirrors this on hide.
    /// </summary>
    protected void RequestSpace()
    {
      if (requestSpace)
        HUDService.RequestSpace(HUDPart.Full, this);

      MB.PopupsService.PopupShown(this);
    }
    protected void ReleaseSpace()
    {
      if (requestSpace)
        HUDService.ReleaseSpace(HUDPart.Full, this);

      MB.PopupsService.PopupClosed(this);
    }

    protected virtual void EditorSetUp()
    {
      this.EnsureComponent(blend, out blend, "Blend");
      this.EnsureComponent(blendButton, out blendButton, "Blend");
      this.EnsureComponent(content, out content, "Content");

      GetMainParent().SetActive(false);
      blend?.SetActive(false);
    }
    void EditorShow()
    {
      GetMainParent().SetActive(true);
      blend?.SetActive(true);

      if (Application.isPlaying)
        AnimateShow();
    }
  }
}
