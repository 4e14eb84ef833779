/*
 * Shows the rewards of the cycle that just ended and rebuilds them on every enable, in two groups:
 * one for a seal finished this cycle and one for seal fragments. When no seal was finished, the
 * seal group is swapped for its no-seal content. The seal tooltip texts are passed as callbacks
 * once in Start, so they read the finished seal each time they are called.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class CycleRewardsPanel : WorldMB
    {
        [SerializeField] Image sealIcon;
        [SerializeField] GameObject noSealRewardsContent;
        [SerializeField] GameObject sealRewardsContent;
        [SerializeField] SealFragmentsSlot sealFragments;
        [SerializeField] SimpleTooltipRemoteTrigger sealTooltipTrigger;

        [SerializeField] List<MetaCurrencySlot> sealRewards;
        [SerializeField] List<MetaCurrencySlot> fragmentsRewards;

        void Start()
        {
            StartTriggers();
        }

        void StartTriggers()
        {
            sealTooltipTrigger.SetUp(GetSealTooltipHeader, GetSealTooltipDesc);
        }

        void OnEnable()
        {
            SetUp();
        }

        void SetUp()
        {
            SetUpSealRewards();
            SetUpFragmentsRewards();
        }

        void SetUpSealRewards()
        {
            // Returning early here leaves the seal reward slots as they were; only the content
            // switch hides them.
            if (GetFinishedSeal() == null)
            {
                SwitchSealContent(false);
                return;
            }

            sealIcon.sprite = GetFinishedSeal().icon;

            var i = 0;
            foreach (var currency in WorldSealsService.GetCycleRewardsForSeal())
                GetOrCreate(sealRewards, i++).SetUp(currency);
            HideRest(sealRewards, i);

            SwitchSealContent(true);
        }

        /// <summary>
        /// Keeps exactly one of the two contents active at a time.
        /// </summary>
        void SwitchSealContent(bool isOn)
        {
            noSealRewardsContent.SetActive(!isOn);
            sealRewardsContent.SetActive(isOn);
        }

        void SetUpFragmentsRewards()
        {
            // Fragment rewards are filled whether or not a seal was finished this cycle.
            sealFragments.SetUp(MB.WorldStateService.Cycle.sealFragments);

            var i = 0;
            foreach (var currency in WorldSealsService.GetCycleRewardsForFragments())
                GetOrCreate(fragmentsRewards, i++).SetUp(currency);
            HideRest(fragmentsRewards, i);
        }

        string GetSealTooltipHeader() => GetFinishedSeal().displayName.Text;

        /// <summary>
        /// Shows the finished seal's rewards multiplier as a percentage. Like the header, it reads
        /// GetFinishedSeal without a null check, so it depends on a seal having been finished this
        /// cycle.
        /// </summary>
        string GetSealTooltipDesc() => GetText("WorldUI_CycleEnd_ClosedSeal_Tooltip_Desc",
            MB.TextsService.GetPercentage(GetFinishedSeal().rewardsMultiplier.RoundToPerc()));

        WorldSealModel GetFinishedSeal() => WorldSealsService.GetSealFinishedThisCycle();

        void EditorSetUp()
        {
            EnsureComponent(sealIcon, out sealIcon, "Main/Seal");
            EnsureComponent(noSealRewardsContent, out noSealRewardsContent, "NoSeal");
            EnsureComponent(sealRewardsContent, out sealRewardsContent, "Main");
            EnsureComponent(sealFragments, out sealFragments, "Main/Seal");
            EnsureComponent(sealTooltipTrigger, out sealTooltipTrigger, "Content/Seal");
            EnsureArray(sealRewards, out sealRewards, "Main");
            EnsureArray(fragmentsRewards, out fragmentsRewards, "Spare");
        }
    }
}
