/*
 * Shows one position of a goods set: the currently chosen good and its amount. When the set offers
 * alternatives, it also acts as a button that opens the radial GoodsMenu for switching goods.
 * SetUpActive stores the set, the index, the locked names and the callbacks. A pick from the menu
 * refreshes the icon and counter, then passes this slot's index and the picked good's index in the
 * set to onChanged. SetUpLocked clears the set and shows amount/range with no button. Hovering
 * shows the good tooltip and, when enabled, a list tooltip of all alternatives, with DOTween
 * animations on the frame and the scale.
 */
using System.Collections.Generic;
using DG.Tweening;
using Rendania.Model;
using Rendania.Services;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class GoodsSetSlot : GameMB, IPointerEnterHandler, IPointerExitHandler, ISlot
    {
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Image activeFrame;
        [SerializeField]
        private Image lockedFrame;
        [SerializeField]
        private Button button;
        [SerializeField]
        private TMP_Text counter;
        [SerializeField]
        [LocalizationString]
        private string tooltipFootnoteKey;
        [SerializeField]
        private bool hasKeybindInFootnote;
        [SerializeField]
        private KeybindType tooltipFootnoteKeybind = KeybindType.LMB;
        private GoodsSet set;
        private int index;
        private HashSet<string> lockedPicks;
        private System.Action<int, int> onChanged;
        private Good current;
        private bool showingTooltip;
        private System.Action interactionCallback;

        [Header("Anim Settings")]
        [SerializeField]
        private float animDuration = 0.5f;
        [SerializeField]
        private Ease animEase = Ease.OutBack;
        /// <summary>
        /// Captured in Awake from the x scale, and used by HideTooltip as the size to tween back
        /// to.
        /// </summary>
        private float initialScale;

        private void Start()
        {
            button.onClick.AddListener(OnClick);
        }

        private void Awake()
        {
            initialScale = transform.localScale.x;
        }

        public void SetUpActive(
            GoodsSet set,
            Good current,
            int index,
            HashSet<string> lockedPicks,
            System.Action<int, int> onChanged,
            System.Action interactionCallback = null
        )
        {
            this.set = set;
            this.index = index;
            this.lockedPicks = lockedPicks;
            this.onChanged = onChanged;
            this.current = current;
            this.interactionCallback = interactionCallback;

            SetUpActive(current);
            SetActive(true);
        }

        private void SetUpActive(Good current)
        {
            // The button and the active frame are turned on only when the set offers more than one
            // good. A single-good set shows the locked frame instead.
            SetUpButton(set.goods.Length > 1);
            SetUpIcon(current);
            SetUpCounter(current.amount);
        }

        public void SetUpLocked(Good current, int range)
        {
            // With set cleared, ShouldShowListTooltip returns false for this slot.
            set = null;
            this.current = current;

            SetUpButton(false);
            SetUpIcon(current);
            SetUpCounter(current.amount, range);
            SetActive(true);
        }

        private void SetUpIcon(Good good)
        {
            icon.sprite = MB.Settings.GetGoodIcon(good.name);
        }

        private void SetUpButton(bool isOn)
        {
            button.enabled = isOn;
            activeFrame.SetActive(isOn);
            lockedFrame.SetActive(!isOn);
        }

        private void SetUpCounter(int amount)
        {
            counter.text = amount.ToString();
        }

        private void SetUpCounter(int amount, int range)
        {
            // For example, amount 2 and range 5 are shown as "2/5".
            counter.text = $"{amount}/{range}";
        }

        private void OnClick()
        {
            // Opens the menu over this slot with every good of the set. Names in lockedPicks
            // appear dimmed and cannot be picked, and OnGoodPicked receives the choice.
            GetGoodsMenu()
                .Show(RectTransform, set.goods, lockedPicks, OnGoodPicked);
            interactionCallback?.Invoke();
        }

        private void OnGoodPicked(GoodRef picked)
        {
            if (picked == null)
                return;

            SetUpActive(picked.ToGood());
            // Array.IndexOf finds the picked reference in set.goods and returns -1 when it is not
            // present.
            onChanged(index, System.Array.IndexOf(set.goods, picked));
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            ShowTooltip();
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            HideTooltip();
        }

        private void ShowTooltip()
        {
            // The active frame makes a full-turn rotation only when the button is enabled, that
            // is, for sets with several goods.
            if (button.enabled)
                activeFrame.transform.DOLocalRotate(new Vector3(0, 0, 360f), animDuration, RotateMode.FastBeyond360)
                    .SetEase(animEase);

            showingTooltip = true;
            GetTooltip()
                ?.Show(
                    RectTransform,
                    GetTooltipSettings(),
                    MB.Settings.GetGood(current),
                    GoodTooltipMode.Default,
                    GetTooltipFootnote()
                );

            if (ShouldShowListTooltip())
            {
                GetGoodsListTooltip()
                    ?.Show(
                        RectTransform,
                        set,
                        current
                    );
            }
        }

        private bool ShouldShowListTooltip()
        {
            if (set is null || set.goods.Length < 2)
                return false;

            // Because && binds tighter than ||, the list shows during any tutorial in an active
            // game, or whenever the ingredients tooltip preference is on. Sets with fewer than two
            // goods never show it.
            return IsGameActive && MB.TutorialService.IsAnyTutorial(Biome)
                || MB.ClientPrefsService.IngredientsTooltipEnabled.Value;
        }

        private void HideTooltip()
        {
            transform.DOScale(initialScale, animDuration)
                .SetEase(animEase);

            GetTooltip()?.Hide(RectTransform);
            GetGoodsListTooltip()?.Hide(RectTransform);
            showingTooltip = false;
        }

        private GoodsMenu GetGoodsMenu()
        {
            return MB.TooltipsService.Get<GoodsMenu>();
        }

        private GoodTooltip GetTooltip()
        {
            return MB.TooltipsService.Get<GoodTooltip>();
        }

        private GoodsListTooltip GetGoodsListTooltip()
        {
            return MB.TooltipsService.Get<GoodsListTooltip>();
        }

        private TooltipSettings GetTooltipSettings()
        {
            return GetComponent<TooltipSettingsOverride>()?.settings;
        }

        private void OnDisable()
        {
            if (showingTooltip)
                HideTooltip();
        }

        private string GetTooltipFootnote()
        {
            // No footnote is produced while the button is off, so locked and single-good slots
            // show none.
            if (!button.enabled)
                return null;

            if (tooltipFootnoteKey.IsNone())
                return null;

            // When hasKeybindInFootnote is set, the display string of the configured keybind (left
            // mouse by default) is passed as an argument into the localized text.
            if (hasKeybindInFootnote)
                return GetText(
                    tooltipFootnoteKey,
                    InputService.GetControlDisplayString(tooltipFootnoteKeybind)
                );

            return GetText(tooltipFootnoteKey);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(ref button);
            this.EnsureComponent(ref activeFrame, "ActiveFrame");
            this.EnsureComponent(ref lockedFrame, "LockedFrame");
            this.EnsureComponent(ref icon, "Mask/Icon");
            this.EnsureComponent(ref counter, "Counter/Text");
        }
    }
}
