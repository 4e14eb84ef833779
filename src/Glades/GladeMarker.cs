/*
 * World-space marker for one glade, placed at the mean of the glade's fields. SetUp wires the
 * chase bar, position and event subscriptions, then refreshes visibility. Content shows only while
 * the glade is undiscovered, DangerousGladeInfo is on, and the glade is dangerous or GladeInfo is
 * on. On hover it opens a glade tooltip when GladeInfo is on and a danger text tooltip for
 * dangerous glades. The two showing flags let OnDisable close whatever this marker opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Rendania.Buildings;
using Rendania.Glades.View;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using static Rendania.MB;

namespace Rendania.Glades
{
    /// <summary>
    /// It's a marker used to represent a glade in the world.
    /// </summary>
    public class GladeMarker : GameMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject content;
        [SerializeField] private Transform target;
        [SerializeField] private SpriteRenderer dangerIcon;
        [SerializeField] private GameObject dangerParent;
        [SerializeField] private GameObject infoParent;
        [SerializeField] private GameObject dangerInfoParent;
        [SerializeField] private RewardChaseProgressBar rewardChaseBar;

        [Header("Tooltip Settings")]
        [SerializeField] private TooltipSettings bothDangerTooltipSettings;
        [SerializeField] private TooltipSettings bothInfoTooltipSettings;

        [Header("Manual Refs")]
        [SerializeField] private Sprite dangerSprite;
        [SerializeField] private Sprite forbiddenSprite;

        private GladeState glade;
        private DangerLevel dangerLevel;
        private bool showingTextTooltip;
        private bool showingGladeTooltip;
        
        //shortcuts
        private bool GladeInfoActive => EffectsService.GladeInfo.Value;
        private bool GlobalActive => EffectsService.DangerousGladeInfo.Value;
        /// <summary>
        /// The comparison relies on the enum order, so Forbidden glades count as dangerous too.
        /// </summary>
        private bool IsDangerous => dangerLevel >= DangerLevel.Dangerous;
        private bool IsForbidden => dangerLevel >= DangerLevel.Forbidden;

        /// <summary>
        /// Each call adds another set of subscriptions, each tied to this object's lifetime through
        /// AddTo.
        /// </summary>
        public void SetUp(GladeState glade, DangerLevel dangerLevel)
        {
            this.glade = glade;
            this.dangerLevel = dangerLevel;
            SetUpChaseBar();
            SetUpPosition();
            PrepareForEvents();
            Refresh();
        }

        private void Refresh()
        {
            content.SetActive(ShouldBeActive());
        }

        private void PrepareForEvents()
        {
            EffectsService.GladeInfo
                .Subscribe(SetUpElements)
                .AddTo(this);

            EffectsService.DangerousGladeInfo
                .Subscribe(AdjustToGlobalStatus)
                .AddTo(this);

            // Only the reveal of this marker's own glade reaches the handler.
            GladesService.OnGladeRevealed
                .Where(g => glade == g)
                .Subscribe(_ => SetActive(false))
                .AddTo(this);
        }

        private void SetUpChaseBar()
        {
            rewardChaseBar.SetUp(glade);
        }

        private void SetUpPosition()
        {
            // Average x becomes the local x and average y becomes the local z. For example, fields
            // (2,3) and (4,5) give (3,0,4). An empty field list makes LINQ Average throw.
            transform.localPosition = CalculateMarkerPositionFor(glade.fields);
        }

        private void AdjustToGlobalStatus(bool globalInfoActive)
        {
            // Unlike ShouldBeActive, this ignores the danger level and GladeInfo; the next Refresh
            // applies the full rule.
            content.SetActive(!glade.wasDiscovered & globalInfoActive);
        }

        private void SetUpElements(bool gladeInfoActive)
        {
            // The icon is assigned even for safe glades, where dangerParent stays hidden.
            dangerIcon.sprite = GetDangerIcon();
            dangerParent.SetActive(IsDangerous);
            // Safe glades get the plain info icon and dangerous glades the danger-info icon, both
            // only while GladeInfo is on.
            infoParent.SetActive(gladeInfoActive && !IsDangerous);
            dangerInfoParent.SetActive(gladeInfoActive && IsDangerous);

            Refresh();
        }

        private Sprite GetDangerIcon()
        {
            return IsForbidden ? forbiddenSprite : dangerSprite;
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            // Events already consumed by another handler are ignored.
            if (eventData.used)
                return;
            
            // don't show anything when it's deactivated
            if (!IsDangerous && !GladeInfoActive)
                return;

            // A dangerous glade with GladeInfo on gets both tooltips at once.
            if (GladeInfoActive)
                ShowGladeTooltip();

            if (IsDangerous)
                ShowTextTooltip();
        }

        private void ShowTextTooltip()
        {
            showingTextTooltip = true;
            // The tooltip service may return null, in which case nothing is shown but the flag is
            // still set.
            GetTextTooltip()?.Show(target, GetDangerTooltipHeader(), GetDangerTooltipDesc(), GetSimpleTooltipSettings());
        }

        private void ShowGladeTooltip()
        {
            showingGladeTooltip = true;
            GetGladeTooltip()?.Show(target, glade, bothInfoTooltipSettings);
        }

        private void HideTextTooltip()
        {
            showingTextTooltip = false;
            GetTextTooltip()?.Hide(target);
        }

        private void HideGladeTooltip()
        {
            showingGladeTooltip = false;
            GetGladeTooltip()?.Hide(target);
        }

        private TooltipSettings GetSimpleTooltipSettings()
        {
            // Without GladeInfo only the text tooltip can be open, so no combined layout settings
            // are passed.
            return !GladeInfoActive ? null : bothDangerTooltipSettings;
        }

        private string GetDangerTooltipHeader()
        {
            return IsForbidden
                ? GetText("GameUI_ForbiddenIcon_Tooltip_Header")
                : GetText("GameUI_DangerIcon_Tooltip_Header");
        }

        private string GetDangerTooltipDesc()
        {
            return IsForbidden
                ? GetText("GameUI_ForbiddenIcon_Tooltip_Desc")
                : GetText("GameUI_DangerIcon_Tooltip_Desc");
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            if (eventData.used)
                return;
            
            if (!IsDangerous && !GladeInfoActive)
                return;

            if (GladeInfoActive)
            {
                // Restores the info icon for safe glades. Both tooltips are hidden whether or not
                // they were opened.
                infoParent.SetActive(!IsDangerous);
                HideGladeTooltip();
                HideTextTooltip();
            }
            else
            {
                infoParent.SetActive(false);
                HideTextTooltip();
            }
        }

        private GladeIndicatorWorldTooltip GetGladeTooltip()
        {
            return MB.TooltipsService.Get<GladeIndicatorWorldTooltip>();
        }

        private SimpleWorldTooltip GetTextTooltip()
        {
            return MB.TooltipsService.Get<SimpleWorldTooltip>();
        }

        private Vector3 CalculateMarkerPositionFor(List<Vector2Int> fields)
        {
            return new Vector3((float)fields.Average(f => f.x), 0f, (float)fields.Average(f => f.y));
        }

        private bool ShouldBeActive()
        {
            if (glade.wasDiscovered)
                return false;
            
            if (!GlobalActive)
                return false;
            
            return IsDangerous || GladeInfoActive;
        }

        /// <summary>
        /// Closes only the tooltips this marker opened, for example when it is disabled while
        /// hovered.
        /// </summary>
        private void OnDisable()
        {
            if (showingTextTooltip)
                HideTextTooltip();

            if (showingGladeTooltip)
                HideGladeTooltip();
        }

        /// <summary>
        /// Binds serialized references to child objects by their paths under the marker.
        /// </summary>
        private void EditorSetUp()
        {
            EnsureComponent(content, out content, "Content");
            EnsureComponent(target, out target, "TooltipTarget");
            EnsureComponent(dangerParent, out dangerParent, "Danger");
            EnsureComponent(dangerIcon, out dangerIcon, "Danger/IconHolder/Icon");
            EnsureComponent(dangerInfoParent, out dangerInfoParent, "Danger/IconHolder/Icon/InfoIcon");
            EnsureComponent(infoParent, out infoParent, "Info");
            EnsureComponent(rewardChaseBar, out rewardChaseBar, "RewardChaseBar");
        }
    }
}
