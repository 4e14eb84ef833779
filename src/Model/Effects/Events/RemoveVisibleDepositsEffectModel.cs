/*
 * Removes up to amount resource deposits, chosen at random among those whose state is available.
 * Candidates are shuffled and the first amount are removed one by one. For each removed deposit,
 * when publishNews is set, a news item naming the deposit model is published. Its broadcaster
 * requests focus on the deposit's field when triggered.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Services.Monitors;
using UnityEngine;

namespace Rendania.Model.Effects.Events
{
    [CreateAssetMenu(menuName = "Rendania/Effects/Remove Visible Deposits")]
    public class RemoveVisibleDepositsEffectModel : EffectModel
    {
        public int amount = 3;
        public bool publishNews;
        public LocaText news;
        public AlertSeverity newsSeverity = AlertSeverity.Warning;

        #region Properties

        public override bool IsPerk => false;

        protected override string FormatedDescription => GetText(description.key, GetAmountText());

        protected override string GetDescriptionInfo => "{0} - amount";

        #endregion

        protected override void OnApply(EffectContextType contextType, int contextId)
        {
            int removed = 0;
            var candidates = FindAllDepositsToRemove();
            // The loop stops at whichever limit is smaller. Amount 3 with 2 available deposits
            // removes 2, and with none it removes nothing.
            for (var i = 0; i < amount && i < candidates.Count; i++)
            {
                RemoveDeposit(candidates[i]);
                removed++;
            }
        }

        private void RemoveDeposit(ResourceDeposit deposit)
        {
            deposit.Remove();
            if (publishNews)
            {
                SO.NewsService.PublishNews(
                    GetText(news.key, deposit.Model.displayName),
                    newsSeverity,
                    null,
                    CreateBroadcaster(deposit.Field)
                );
            }
        }

        /// <summary>
        /// The lambda captures the field coordinates, not the deposit, so the focus request still
        /// points at the spot after the deposit has been removed.
        /// </summary>
        private IBroadcaster CreateBroadcaster(Vector2Int field)
        {
            return new RemoteBroadcaster(() => SO.GameBlackboardService.OnFocusRequested.OnNext(field));
        }

        private List<ResourceDeposit> FindAllDepositsToRemove()
        {
            return SO.DepositsService.Deposits.Values
                .Where((d) => d.State.isAvailable)
                .ToList()
                .Shuffle();
        }

        public override string GetAmountText() => amount.ToString();

        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorCommonNegative;
        public override bool HasImpactOn(BuildingModel building) => false;
    }
}
