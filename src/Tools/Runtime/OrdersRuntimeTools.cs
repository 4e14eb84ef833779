/*
 * Console commands that list orders and check whether an order can be drawn. CanBeDrawn produces
 * one line for each logics set of the named order, reporting whether every logic in that set can
 * currently be picked.
 */
using System.Text;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.Services;
using JetBrains.Annotations;
using QFSW.QC;
using UnityEngine.Assertions;

namespace Rendania.Tools.Runtime
{
    public class OrdersRuntimeTools : Serviceable
    {
        [Command("orders.ListOrders")]
        public static string ListOrders()
        {
            string res = "Orders:";
            foreach (var eff in Settings.orders)
            {
                res += "\n" + eff.Name;
            }

            return res;
        }

        [Command("orders.canbedrawn")]
        public static string CanBeDrawn(string name)
        {
            Assert.IsTrue(IsValidOrder(name), $"{name} does not exist in settings!");
            StringBuilder sb = new StringBuilder();
            foreach (var set in GetOrder(name).logicsSets)
            {
                // Each line reads "difficulty -> True" or "difficulty -> False".
                sb.AppendLine($"{set.difficulty} -> {CanBeDrawn(set)}");
            }

            return sb.ToString();
        }

        /// <summary>
        /// A set can be drawn only if every logic reports CanBePicked. It returns at the first
        /// failure, and a set with no logics counts as drawable.
        /// </summary>
        private static bool CanBeDrawn(OrderLogicsSet set)
        {
            foreach (var logic in set.logics)
            {
                if (!logic.CanBePicked())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Looks the order up by exact settings name, with no case-insensitive fallback.
        /// </summary>
        private static OrderModel GetOrder(string name)
            => Settings.GetOrder(name);

        private static bool IsValidOrder(string name)
            => Settings.ContainsOrder(name);
    }
}
