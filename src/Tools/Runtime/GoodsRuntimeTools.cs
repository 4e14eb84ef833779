/*
 * Console commands that read, add and remove goods. A name given on the console matches a
 * GoodModel case-insensitively, either by Name or by consoleId. It is then turned into the
 * canonical Name before any storage call. Single-good commands work on
 * StorageService.GetStorage(). The bulk remove and normalize commands work on StorageService.Main.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using Rendania.Model;
using Rendania.Services;
using JetBrains.Annotations;
using QFSW.QC;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Tools.Runtime
{
    public class GoodsRuntimeTools : Serviceable
    {
        [Command("goods.get")]
        public static int GetGoodAmount(string goodName)
        {
            Assert.IsTrue(IsValidGood(goodName), $"{goodName} does not exist in settings!");

            return StorageService.GetStorage().GetAmount(GetValidGoodName(goodName));
        }


        [Command("goods.add")]
        public static void AddGood(string goodName, int amount)
        {
            Assert.IsTrue(IsValidGood(goodName), $"{goodName} does not exist in settings!");
            // Amounts must be positive; removal has its own command.
            Assert.IsTrue(amount > 0, "For removing gooods use good.remove instead!");

            StorageService.GetStorage().Store(new Good(GetValidGoodName(goodName), amount));
        }

        [Command("goods.remove")]
        public static void RemoveGood(string goodName, int amount)
        {
            Assert.IsTrue(IsValidGood(goodName), $"{goodName} does not exist in settings!");
            Assert.IsTrue(amount > 0, "For adding gooods use good.add instead!");

            // The name is made canonical first, so storage lookups inside RemoveGoodByName use the
            // real good name and not a consoleId.
            RemoveGoodByName(GetValidGoodName(goodName), amount);
        }

        private static void RemoveGoodByName(string goodName, int amount)
        {
            // Precondition: storage must hold at least amount. The message reports the current
            // quantity.
            Assert.IsTrue(StorageService.GetStorage().IsAvailable(new Good(goodName, amount)),
                $"Only {StorageService.GetStorage().GetAmount(goodName)} of {goodName} in storage!");

            StorageService.GetStorage().Remove(new Good(goodName, amount));
        }

        [Command("goods.addAllGoods")]
        public static void AddAllGoods()
        {
            foreach (var goodModel in Settings.Goods)
            {
                // Every good in Settings gets a fixed 777 units, added on top of what is already
                // stored.
                StorageService.GetStorage().Store(new Good(goodModel.Name, 777));
            }
        }

        [Command("goods.removeAllGoods")]
        public static void RemoveAllGoods()
        {
            var storage = StorageService.Main;
            foreach (var goodModel in Settings.Goods)
            {
                var amount = storage.GetAmount(goodModel.Name);
                // Goods with nothing stored are skipped, so Remove is never called with zero.
                if (amount <= 0)
                {
                    continue;
                }

                storage.Remove(new Good(goodModel.Name, amount));
            }
        }

        [Command("goods.normalizeAllGoods")]
        public static void NormalizeAllGoods()
        {
            var storage = StorageService.Main;
            foreach (var goodModel in Settings.Goods)
            {
                // A new random target is drawn for each good.
                var target = RNG.Int(30, 90);
                var amount = storage.GetAmount(goodModel.Name);
                // Only the surplus above the target is removed. For example, with 120 stored and a
                // target of 50, 70 are removed. With 40 stored and a target of 50, diff is 0 and
                // the good is left as it is.
                var diff = Mathf.Max(0, amount - target);

                if (diff <= 0)
                {
                    continue;
                }

                storage.Remove(new Good(goodModel.Name, diff));
            }
        }

        [Command("goods.ListGoods")]
        public static string ListGoods()
        {
            string res = "Goods:";
            foreach (var goodModel in Settings.Goods)
            {
                res += "\n" + goodModel.Name;
            }

            return res;
        }

        private static bool IsValidGood(string goodName)
            => GetGood(goodName) != null;

        /// <summary>
        /// Matches on either Name or consoleId, ignoring case. It returns the first match in
        /// Settings order, or null when none matches.
        /// </summary>
        private static GoodModel GetGood(string goodName)
            => Array.Find(Settings.Goods,
                g => g.Name.ToLowerInvariant() == goodName.ToLowerInvariant()
                     || g.consoleId.ToLowerInvariant() == goodName.ToLowerInvariant());

        /// <summary>
        /// Precondition: the name must resolve through GetGood. Otherwise .Name is read on null and
        /// throws a NullReferenceException.
        /// </summary>
        private static string GetValidGoodName(string goodName)
            => GetGood(goodName).Name;
    }
}
