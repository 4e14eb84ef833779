/*
 * One recipe ingredient slot that may hold several alternative goods, each an IngredientState with
 * an allowed flag and a priority. The icon, counter and hover tooltip all show the allowed
 * alternative with the highest priority, scanning 3 down to 0, or the none icon when nothing is
 * allowed. With more than one alternative the slot becomes clickable. A click opens the shared
 * IngredientsMenu on the same state array and passes Refresh as its hide callback, so menu edits
 * show here once the menu closes. Hovering spins the active frame and shows the good tooltip, plus
 * a list of all alternatives when a tutorial or the client preference asks for it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;
using Rendania.Buildings;
using Rendania.Model;

namespace Rendania.View.HUD
{
    public class IngredientSlot : GameMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Image icon;
        [SerializeField] private Image activeFrame;
        [SerializeField] private Image lockedFrame;
        [SerializeField] private GameObject multiMarker;
        [SerializeField] private Button button;
        [SerializeField] private TMP_Text counter;
        [Header("Manual Refs")]
        [SerializeField] private Sprite noneIcon;
        [Header("Anim Settings")]
        [SerializeField] private float animDuration = 0.5f;
        [SerializeField] private Ease animEase = Ease.OutBack;
        [LocalizationString, SerializeField] private string tooltipFootnoteKey;

        /// <summary>
        /// The same array reference is handed to IngredientsMenu and IngredientsListTooltip; the
        /// menu edits its entries in place.
        /// </summary>
        private IngredientState[] state;
        private Action interactionCallback;
        private bool showingTooltip;
        /// <summary>
        /// Captured in Awake from the x scale alone; HideTooltip tweens all axes back to this
        /// value.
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

        public void SetUpActive(IngredientState[] state, Action interactionCallback = null)
        {
            this.state = state;
            this.interactionCallback = interactionCallback;

            Refresh();
            SetActive(true);
        }

        private void Refresh()
        {
            // A slot with a single alternative shows the locked frame and disables the button,
            // since there is nothing to choose between.
            SetUpButton(state.Length > 1);
            SetUpIcon();
            SetUpCounter();
            SetUpMultiMarker();
        }

        private void SetUpIcon()
        {
            icon.sprite = GetIcon();
            // Matching noneIcon is how the slot detects that no alternative is allowed, and then
            // it is greyed out.
            icon.material = icon.sprite == noneIcon ? MB.Prefabs.UIGreyscaleMaterial : null;
        }

        private void SetUpButton(bool isOn)
        {
            button.enabled = isOn;
            activeFrame.SetActive(isOn);
            lockedFrame.SetActive(!isOn);
        }

        private void SetUpCounter()
        {
            counter.text = GetCounter();
        }

        private void OnClick()
        {
            // Refresh is the hide callback, so this slot redraws from the edited state when the
            // menu closes.
            GetMenu().Show(RectTransform, state, Refresh);
            interactionCallback?.Invoke();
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
            if (button.enabled)
                activeFrame.transform.DOLocalRotate(new Vector3(0, 0, 360), animDuration, RotateMode.FastBeyond360).SetEase(animEase);

            // With no allowed alternative no tooltip opens and showingTooltip stays false.
            if (GetGood() == null)
                return;

            showingTooltip = true;
            GetTooltip()?.Show(RectTransform, GetTooltipSettings(), GetGood(), GoodTooltipMode.Default, footnote: GetTooltipFootnote());
            if (ShouldShowListTooltip())
                GetListTooltip()?.Show(RectTransform, state);
        }

        private bool ShouldShowListTooltip()
        {
            // With fewer than two alternatives the list would only repeat the main tooltip.
            if (state.Length < 2)
                return false;

            return MB.TutorialService.IsAnyTutorial(GameMB.Biome) || MB.ClientPrefsService.IngredientsTooltipEnabled.Value;
        }

        private void HideTooltip()
        {
            transform.DOScale(initialScale, animDuration).SetEase(animEase);
            GetTooltip()?.Hide(RectTransform);
            GetListTooltip()?.Hide(RectTransform);
            showingTooltip = false;
        }

        private IngredientsMenu GetMenu()
        {
            return MB.TooltipsService.Get<IngredientsMenu>();
        }

        private GoodTooltip GetTooltip()
        {
            return MB.TooltipsService.Get<GoodTooltip>();
        }

        private IngredientsListTooltip GetListTooltip()
        {
            return MB.TooltipsService.Get<IngredientsListTooltip>();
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
            // The footnote appears only on clickable slots, and its text receives the left mouse
            // button label as an argument.
            if (!button.enabled)
                return null;

            if (tooltipFootnoteKey.IsNone())
                return null;

            return GetText(tooltipFootnoteKey, MB.InputService.GetLMBText());
        }

        private Sprite GetIcon()
        {
            // The highest priority wins, and within one priority the array order decides. For
            // example, {A allowed p1, B allowed p2, C not allowed p3} yields B. Priorities outside
            // 0 to 3 never match. GetCounter and GetGood use the same scan, so all three agree.
            for (int p = 3; p >= 0; p--)
            {
                foreach (var state in state)
                {
                    if (state.allowed && state.priority == p)
                        return MB.Settings.GetGoodIcon(state.good.name);
                }
            }

            return noneIcon;
        }

        private string GetCounter()
        {
            for (int p = 3; p >= 0; p--)
            {
                foreach (var state in state)
                {
                    // The counter shows the amount stored in the chosen state's Good.
                    if (state.allowed && state.priority == p)
                        return state.good.amount.ToString();
                }
            }

            return null;
        }

        private GoodModel GetGood()
        {
            for (int p = 3; p >= 0; p--)
            {
                foreach (var state in state)
                {
                    if (state.allowed && state.priority == p)
                        return MB.Settings.GetGood(state.good);
                }
            }

            return null;
        }

        private void SetUpMultiMarker()
        {
            // The marker appears when two or more alternatives are allowed, whatever their
            // priorities.
            multiMarker.SetActive(state.Count(s => s.allowed) > 1);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button, null, 0);
            this.EnsureComponent(activeFrame, out activeFrame, "ActiveFrame", 0);
            this.EnsureComponent(lockedFrame, out lockedFrame, "LockedFrame", 0);
            this.EnsureComponent(icon, out icon, "Mask/Icon", 0);
            this.EnsureComponent(counter, out counter, "Counter/Text", 0);
            EnsureComponent(multiMarker, out multiMarker, "MultiMarker", 0);
        }
    }
}
