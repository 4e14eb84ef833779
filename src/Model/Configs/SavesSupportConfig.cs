/*
 * Holds save-support settings: world and game codes, the next update time, default game rewards
 * and per-upgrade refunds. The next update time is stored as a millisecond offset from
 * TimeService.epoch. NextUpdateDate turns that offset into display text, and SetRegularUpdate and
 * the day helpers move it. UpdateRefunds rebuilds the refund list from the editor settings'
 * capital upgrades, and GetRefundFor then finds entries by upgrade name.
 */
using Rendania.Model.Meta;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#pragma warning disable IDE0001

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/SavesSupport")]
    public class SavesSupportConfig : SO
    {
        public string SupportUrl;
        public string currentWorldCode;
        public string currentGameCode;
        public long nextUpdateTimestamp;
        public MetaCurrencyRef[] defaultGameRewards;
        public List<CapitalUpgradeRefund> upgradesRefunds;
        public bool grantModifierReward = true;

        public string NextUpdateDate
        {
            get
            {
                var epoch = Rendania.Services.TimeService.epoch;
                // The offset is in milliseconds, so a stored value of 86,400,000 lands one day
                // after epoch.
                var timestamp = epoch.AddMilliseconds(nextUpdateTimestamp);
                return timestamp.ToString("ddd dd MMM yyy HH':'mm");
            }
        }

        /// <summary>
        /// Existing entries get the upgrade's current price copied in and missing ones are
        /// appended. Entries for upgrades no longer in the settings are kept.
        /// </summary>
        private void UpdateRefunds()
        {
            foreach (var upgrade in Rendania.Model.Settings.LoadEditorSettings().capitalUpgrades)
            {
                var r = GetRefundFor(upgrade.Name);
                if (r != null)
                {
                    r.SetRefund(upgrade.price);
                }
                else
                {
                    upgradesRefunds.Add(new CapitalUpgradeRefund(upgrade));
                }
            }

            SetAsDirty();
        }

        public CapitalUpgradeRefund GetRefundFor(string capitalUpgrade)
        {
            // Matches the upgrade name exactly and returns the first hit, or null when nothing
            // matches.
            return upgradesRefunds.Find(ur => ur.capitalUpgrade == capitalUpgrade);
        }

        public void SetRegularUpdate()
        {
            var now = DateTime.Now;
            currentGameCode = $"G_{now.Day}_{now.Month}_{now.Year}";
            // Adds 1,209,600,000 ms to the stored time instead of setting it from now, so each
            // call moves on from the previous update date.
            nextUpdateTimestamp += (long)TimeSpan.FromDays(14).TotalMilliseconds;
            SetAsDirty();
        }

        private void AddDay()
        {
            nextUpdateTimestamp += (long)TimeSpan.FromDays(1).TotalMilliseconds;
        }

        private void RemoveDay()
        {
            nextUpdateTimestamp -= (long)TimeSpan.FromDays(1).TotalMilliseconds;
        }
    }

    [Serializable]
    public class CapitalUpgradeRefund
    {
        public string capitalUpgrade;
        public MetaCurrencyRef[] refund;

        public void SetRefund(MetaCurrencyRef[] price)
        {
            // Builds a fresh array, so later changes to the price array itself do not alter
            // refund.
            refund = price.Select(mc => mc).ToArray();
        }

        public CapitalUpgradeRefund(Rendania.WorldMap.CapitalUpgradeModel upgrade)
        {
            capitalUpgrade = upgrade.Name;
            SetRefund(upgrade.price);
        }
    }
}
