/*
 * Drives a hearth's visuals from calls made by game logic: fire animation and VFX, the no-fuel
 * icon, per-hub decoration elements, the placement overlay and range area, and a corruption
 * display with a bar, an effect and a looping sound. Hearth-range visibility is shared with other
 * views through blackboard events: placing publishes a request when it starts and a release when
 * it is placed or cancelled. The corruption display is a two-state switch held in
 * isShowingCorruption. ShowCoruptionLevel flips it, and the looping sound polls it to decide when
 * to stop.
 */
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Services;
using Rendania.Tools;
using Rendania.View.Utils;
using UniRx;
using UnityEngine;
using UnityEngine.VFX;

namespace Rendania.Buildings
{
    public class HearthView : ProductionBuildingView
    {
        #region State

        [SerializeField]
        GameObject noFuelIcon;

        [SerializeField]
        SimplePlanOverlay planOverlay;

        [SerializeField]
        SpriteProgressBar corruptionBar;

        [SerializeField]
        GameObject sacrificeMarker;

        [SerializeField]
        MapTools.GridArea area;

        /// <summary>
        /// Ordered by hub index; ShowHub sets each element's visibility from its position in this
        /// array.
        /// </summary>
        [SerializeField]
        HubView[] hubsElements;

        [SerializeField, Header("VFXs")]
        GameObject fireParent;

        [SerializeField]
        VisualEffect fireVFX;

        [SerializeField]
        GameObject corruptionEffect;

        /// <summary>
        /// When set, only the element at the current hub index is shown, instead of that element
        /// and every lower one.
        /// </summary>
        [SerializeField, Header("Settings")]
        bool showOnlyCurrentHubElements;

        /// <summary>
        /// True between ShowCorruptionStarted and ShowCorruptionEnded; it blocks repeated starts or
        /// ends and is polled by the corruption sound loop.
        /// </summary>
        bool isShowingCorruption;

        #endregion

        #region Life cycle

        void Awake()
        {
            // Index -1 hides every hub element, since each array index is greater than it.
            ShowHub(-1);
        }

        #endregion

        #region Api

        public void ShowFire(float fireLevel)
        {
            animator.SetFloat("Fire", fireLevel);
            // Near-zero levels count as unlit and switch the whole fire VFX parent off; any other
            // level keeps it on while the animator blends on the value.
            UpdateFireParticles(!Mathf.Approximately(fireLevel, 0));
        }

        void UpdateFireParticles(bool isBurning)
        {
            fireParent.SetActive(isBurning);
        }

        public void ShowEating()
        {
            animator.SetTrigger("Eating");
        }

        public void ShowHavingFuel(bool haveGoods)
        {
            noFuelIcon.SetActive(!haveGoods);
            // Icon visibility just changed, so the icon layout is rebuilt.
            RebuildIcons();
        }

        public void ShowHub(int hubIndex)
        {
            for (int i = 0; i < hubsElements.Length; i++)
            {
                hubsElements[i].SetActive(ShouldElementsBeActive(i, hubIndex));
            }
        }

        /// <summary>
        /// Example with hubIndex 2: elements 0 and 1 show unless showOnlyCurrentHubElements is set,
        /// element 2 always shows, and elements 3 and above are hidden.
        /// </summary>
        bool ShouldElementsBeActive(int index, int hubIndex)
        {
            if (index > hubIndex)
            {
                return false;
            }
            if (index == hubIndex)
            {
                return true;
            }

            return !showOnlyCurrentHubElements;
        }

        public void ShowPlacingStarted(Hearth hearth)
        {
            planOverlay.Show(hearth);
            ShowArea(hearth);
            // Asks listeners to display hearth ranges while this hearth is being placed;
            // ShowPlaced and ShowPlacingCanceled publish the matching release.
            RequestHearthsArea();
        }

        public void ShowPlaced()
        {
            HideArea();
            ReleaseHearthsArea();
            planOverlay.Hide();
        }

        public void ShowPlacingCanceled()
        {
            ReleaseHearthsArea();
        }

        public void RequestHearthsArea()
        {
            GameBlackboardService.OnHearthAreaRequested.OnNext(Unit.Default);
        }

        public void ReleaseHearthsArea()
        {
            GameBlackboardService.OnHearthAreaReleased.OnNext(Unit.Default);
        }

        public void ShowArea(Hearth hearth)
        {
            area.Show(hearth.GetRange(), hearth.Center);
        }

        public void HideArea()
        {
            area.Hide();
        }

        public void ShowCoruptionLevel(float corruption, int cysts)
        {
            // Corruption is shown only when both the level and the cyst count are positive; a
            // positive level with zero cysts ends the display.
            bool hasCorruption = corruption > 0 && cysts > 0;
            if (hasCorruption && !isShowingCorruption)
            {
                ShowCorruptionStarted();
            }

            if (!hasCorruption && isShowingCorruption)
            {
                ShowCorruptionEnded();
            }

            // Checked after the transitions. A call that just started the display also pushes the
            // current level, while a call that just ended it skips this, because
            // ShowCorruptionEnded already reset the level to zero.
            if (isShowingCorruption)
            {
                UpdateOngoingCoruption(corruption);
            }
        }

        void ShowCorruptionStarted()
        {
            isShowingCorruption = true;
            corruptionBar.SetActive(true);
            corruptionEffect.SetActive(true);
            // The loop keeps playing until ShouldStopCorruptionLoop returns true, that is once the
            // view is destroyed or the display has ended.
            SoundsManager.PlayLoopedSoundEffect(Sounds.HearthCorruptionLoop, ShouldStopCorruptionLoop);
        }

        void ShowCorruptionEnded()
        {
            isShowingCorruption = false;
            corruptionEffect.SetActive(false);
            corruptionBar.SetActive(false);
            // Resets both the bar and the fire's second colour so a later start begins from zero.
            UpdateOngoingCoruption(0);
        }

        public void ShowCorruption(Hearth hearth)
        {
            GameBlackboardService.OnLightningVFXRequested.OnNext(hearth.Center);
        }

        void UpdateOngoingCoruption(float rate)
        {
            corruptionBar.Set(rate);
            // The same rate feeds the fire VFX, so the flame colour tracks the bar.
            fireVFX.SetFloat("Second Color", rate);
        }

        public void UpdateSacrificeStatus(bool isOn)
        {
            // The marker is optional; hearths without one ignore sacrifice status.
            if (sacrificeMarker == null)
            {
                return;
            }

            sacrificeMarker.SetActive(isOn);
        }

        bool ShouldStopCorruptionLoop()
        {
            return Destroyed || !isShowingCorruption;
        }

        #endregion

        #region Editor

        /// <summary>
        /// Fills unset references from the listed child paths so the prefab can be wired in the
        /// editor.
        /// </summary>
        public override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(planOverlay, out planOverlay);
            EnsureComponent(noFuelIcon, out noFuelIcon, "UI/NoFuelIcon");
            this.EnsureComponent(corruptionBar, out corruptionBar, "UI/CorruptionBar");
            this.EnsureComponent(area, out area, "ToRotate/Area");
            EnsureComponent(sacrificeMarker, out sacrificeMarker, "ToRotate/Content/FireKeep/Citadel Shield");
            EnsureComponent(fireParent, out fireParent, "ToRotate/Content/FireKeep/VFX");
            this.EnsureComponent(fireVFX, out fireVFX, "ToRotate/Content/FireKeep/VFX/Fire_Hearth");
            EnsureComponent(corruptionEffect, out corruptionEffect, "ToRotate/Content/FireKeep/Corruption");
            this.EnsureArray(hubsElements, out hubsElements);
        }

        #endregion
    }
}
