/*
 * Value type describing a transfer of one good from one id to another.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings {
    
    public struct GoodRequest {

        /// <summary>
        /// Default value: both ids are 0 and good is default, so IsNone is true for it.
        /// </summary>
        public static readonly GoodRequest None = new GoodRequest();

        public int fromId;
        public int toId;
        public Good good;

        public GoodRequest(string goodName, int amount, int fromId, int toId) {
            this.good = new Good(goodName, amount);
            this.fromId = fromId;
            this.toId = toId;
        }
        public GoodRequest(Good good, int fromId, int toId) {
            this.good = good;
            this.fromId = fromId;
            this.toId = toId;
        }

        public bool IsNone() {
            // Only fromId is checked, so any request built with fromId 0 also counts as none.
            return fromId == 0;
        }
    }
}
