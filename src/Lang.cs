/*
 * Keeps counts of goods by name in three layers. GoodsCollection is a name-to-amount dictionary
 * whose entries stay after dropping to zero. LockedGoodsCollection moves amounts out of the free
 * counts into per-owner locks, which are later either released back or taken out entirely.
 * LimitedGoodsCollection adds per-name limits and reserved space: callers reserve room first, and
 * the overridden Add then uses up that reservation as goods arrive, while locked amounts still
 * count against the limit. All three serialize their dictionaries through Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;
using System.Threading;
using Rendania.Services;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Controller;
using Rendania.WorldMap;
using Rendania.Buildings;

namespace Rendania {
    /// <summary>
    /// Free counts keyed by good name; Remove only subtracts, so a name stays as a key after its
    /// amount reaches zero and is dropped only by Clear.
    /// </summary>
    public class GoodsCollection {
        #region Public
        // --------------------------- Public -------------------------------

        [JsonIgnore]
        public int Count => goods.Count;

        [JsonConverter(typeof(DictionaryConverter<string, int>))]
        public Dictionary<string, int> goods = new Dictionary<string, int>();


        public GoodsCollection() { }
        /// <summary>
        /// Keeps the passed dictionary itself as the backing store instead of building a new one.
        /// </summary>
        public GoodsCollection(Dictionary<string, int> dict) {
            goods = dict;
        }

        /// <summary>
        /// Writes straight to the dictionary without the virtual Add; a repeated name makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        public GoodsCollection(Good[] goods) {
            foreach (Good good in goods) {
                this.goods.Add(good.name, good.amount);
            }
        }


        public void Add(IList<Good> list) {
            foreach (Good good in list) {
                Add(good.name, good.amount);
            }
        }

        public void Add(IList<GoodRef> list) {
            foreach (GoodRef goodRef in list) {
                Add(goodRef.good.Name, goodRef.amount);
            }
        }

        public void Add(Good good) {
            Add(good.name, good.amount);
        }

        public void Add(GoodRef goodRef) {
            Add(goodRef.good.Name, goodRef.amount);
        }

        public void Remove(IList<Good> list) {
            foreach (Good good in list) {
                Remove(good.name, good.amount);
            }
        }

        public void Remove(IList<GoodRef> list) {
            foreach (GoodRef goodRef in list) {
                Remove(goodRef.good.Name, goodRef.amount);
            }
        }

        public void Remove(Good good) {
            Remove(good.name, good.amount);
        }

        /// <summary>
        /// True only when each item is present in at least its own amount, checked one item at a
        /// time: two entries of wood 3 both pass with 4 wood stored. An empty list gives true.
        /// </summary>
        public bool Contains(IList<Good> list) {
            foreach (Good good in list) {
                if (!Contains(good)) return false;
            }

            return true;
        }

        public bool Contains(IList<GoodRef> list) {
            foreach (GoodRef goodRef in list) {
                if (!Contains(goodRef)) return false;
            }

            return true;
        }

        public bool Contains(Good good) {
            return Contains(good.name, good.amount);
        }

        public bool Contains(GoodRef goodRef) {
            return Contains(goodRef.good.Name, goodRef.amount);
        }

		/// <summary>
		/// Creates the entry at zero first so the += works for a new name. Every Add overload above
		/// routes through this virtual method, so a subclass override applies to all of them.
		/// </summary>
		public virtual void Add(string goodName, int amount = 1) {
            if (DebugModes.Assertions) Assert.IsFalse(string.IsNullOrEmpty(goodName));

            if (!goods.ContainsKey(goodName)) goods.Add(goodName, 0);
            goods[goodName] += amount;
        }

        /// <summary>
        /// Only the assertion checks stock; with assertions off the subtraction runs unchecked. A
        /// zero amount returns before touching the dictionary, so it works even for an unknown
        /// name, while a positive amount for an unknown name throws KeyNotFoundException.
        /// </summary>
        public void Remove(string goodName, int amount = 1) {
            if (DebugModes.Assertions) {
                Assert.IsFalse(string.IsNullOrEmpty(goodName), "Good name is empty");
                Assert.IsTrue(Contains(goodName, amount), $"Requested: {goodName}:{amount} Stored: {GetAmount(goodName)}");
            }

            if (amount == 0) return;
            goods[goodName] -= amount;
        }

        /// <summary>
        /// Reads without removing: with wood 5 first, PeekFirst(3) gives wood 3 and PeekFirst(10)
        /// gives wood 5. Throws like GetFirst when nothing is positive.
        /// </summary>
        public Good PeekFirst(int max) {
            string name = GetFirst();

            return new Good(name, Mathf.Min(max, GetAmount(name)));
        }

        public Good PeekLargest(int max) {
            string name = GetLargest();

            return new Good(name, Mathf.Min(max, GetAmount(name)));
        }

        /// <summary>
        /// Returns the first name with a positive amount in dictionary enumeration order, skipping
        /// entries at zero.
        /// </summary>
        public string GetFirst() {
            foreach ((string name, int amount) in goods) {
                if (amount > 0) {
                    return name;
                }
            }

            throw new Exception("Collection is empty: " + goods.ToJson());
        }

        /// <summary>
        /// Only a strictly greater amount replaces the current pick, so on ties the name enumerated
        /// first wins, and starting at zero skips empty entries. E.g. {wood:4, stone:7, clay:7}
        /// gives stone.
        /// </summary>
        public string GetLargest() {
            string largest = null;
            int schema = 0;

            foreach ((string name, int amount) in goods) {
                if (amount > schema) {
                    schema = amount;
                    largest = name;
                }
            }

            return largest ?? throw new Exception("Collection is empty: " + goods.ToJson());
        }

        /// <summary>
        /// A zero amount counts as contained, even for an unknown name.
        /// </summary>
        public bool Contains(string goodName, int amount = 1) {
            if (DebugModes.Assertions) Assert.IsFalse(string.IsNullOrEmpty(goodName));

            if (amount == 0) return true;

            return goods.ContainsKey(goodName) && goods[goodName] >= amount;
        }

        /// <summary>
        /// Adds every entry, zero ones included; in the subclasses locked amounts are not part of
        /// this sum.
        /// </summary>
        public int Sum() {
            return goods.Values.Sum();
        }

        public int GetAmount(string goodName) {
            if (DebugModes.Assertions) Assert.IsFalse(string.IsNullOrEmpty(goodName));

            if (!goods.ContainsKey(goodName)) return 0;

            return goods[goodName];
        }

        /// <summary>
        /// True for any name stored since the last Clear, even if its amount is now zero, unlike
        /// Contains.
        /// </summary>
        public bool WasCollected(string goodName) {
            return goods.ContainsKey(goodName);
        }

        public Good[] ToArray() {
            return ToList().ToArray();
        }

        /// <summary>
        /// Capacity is the key count, but entries at zero or below are left out.
        /// </summary>
        public List<Good> ToList() {
            List<Good> list = new List<Good>(goods.Count);

            foreach ((string name, int amount) in goods) {
                if (amount > 0) {
                    list.Add(new Good(name, amount));
                }
            }

            return list;
        }

        public void Clear() {
            goods.Clear();
        }
        #endregion
    }

    /// <summary>
    /// A lock is one Good per owner id, taken out of the free counts; FullSum and GetFullAmount add
    /// the locked part back in.
    /// </summary>
    public class LockedGoodsCollection : GoodsCollection {
        #region Public
        // --------------------------- Public -------------------------------
        [JsonProperty]
        [JsonConverter(typeof(DictionaryConverter<int, Good>))]
        private Dictionary<int, Good> locks = new Dictionary<int, Good>();

        /// <summary>
        /// Goes through the non-virtual Remove, so in LimitedGoodsCollection locking leaves
        /// reserved space untouched. A second lock for the same owner makes Dictionary.Add throw.
        /// </summary>
        public void Lock(int owner, Good good) {
            if (DebugModes.Assertions) {
                Assert.IsFalse(locks.ContainsKey(owner), $"{owner} already has good locked!");
                Assert.IsTrue(Contains(good), $"Lock failed. Requested: {good}   Stored: {GetAmount(good.name)}");
            }

            Remove(good);
            locks.Add(owner, good);
        }

        public bool ContainsLock(int owner) {
            return locks.ContainsKey(owner);
        }

        /// <summary>
        /// Puts the locked amount back into the free counts directly, not through the virtual Add,
        /// so in LimitedGoodsCollection it does not use up reserved space.
        /// </summary>
        public void Release(int owner) {
            if (DebugModes.Assertions) {
                Assert.IsTrue(locks.ContainsKey(owner), $"No good locked for {owner}");
            }

            // Reads through GetAmount so a name absent from the free counts starts at zero. E.g.
            // free wood 2 plus a lock of wood 3 gives free wood 5.
            goods[locks[owner].name] = GetAmount(locks[owner].name) + locks[owner].amount;
            locks.Remove(owner);
        }

        public Good PeekLockedGood(int owner) {
            if (DebugModes.Assertions) {
                Assert.IsTrue(locks.ContainsKey(owner), $"No good locked for {owner}");
            }

            return locks[owner].Clone();
        }

        /// <summary>
        /// Ends the lock without returning the amount to the free counts, so the good leaves the
        /// collection.
        /// </summary>
        public Good Take(int owner) {
            if (DebugModes.Assertions) {
                Assert.IsTrue(locks.ContainsKey(owner), $"No good locked for {owner}");
            }

            Good good = locks[owner];
            locks.Remove(owner);
            return good;
        }

        /// <summary>
        /// Returns the dictionary's key view, not a list, so releasing or taking locks while
        /// looping over it invalidates the enumeration; such callers need a copy first.
        /// </summary>
        public IEnumerable<int> GetLocksOwners() {
            return locks.Keys;
        }

        public int FullSum() {
            return goods.Values.Sum() + SumLocks();
        }

        private int SumLocks() {
            return locks.Values.Sum(g => g.amount);
        }

        /// <summary>
        /// Free amount plus the sum of every owner's lock on that name.
        /// </summary>
        public int GetFullAmount(string goodName) {
            return GetAmount(goodName) + GetLockedAmount(goodName);
        }

        private int GetLockedAmount(string goodName) {
            int sum = 0;
            foreach (Good good in locks.Values) {
                if (good.name == goodName) {
                    sum += good.amount;
                }
            }

            return sum;
        }

        public string Stringify() {
            return "Goods: " + goods.ToJson() + "\n" +
                   "Locks: " + locks.ToJson();
        }
        #endregion
    }

    /// <summary>
    /// Limits and reservations exist only for names given to a constructor or UpdateLimits; several
    /// lookups here index those dictionaries directly and throw KeyNotFoundException for any other
    /// name.
    /// </summary>
    public class LimitedGoodsCollection : LockedGoodsCollection {
        #region Public
        // --------------------------- Public -------------------------------
        [JsonProperty]
        [JsonConverter(typeof(DictionaryConverter<string, int>))]
        private Dictionary<string, int> limits = new Dictionary<string, int>();

        [JsonProperty]
        [JsonConverter(typeof(DictionaryConverter<string, int>))]
        private Dictionary<string, int> reservedSpace = new Dictionary<string, int>();

        /// <summary>
        /// Used by Newtonsoft.Json when loading; limits and reserved space then come from the
        /// serialized fields.
        /// </summary>
        [JsonConstructor]
        private LimitedGoodsCollection() { }

        /// <summary>
        /// A repeated name makes ToDictionary throw; every reservation starts at zero.
        /// </summary>
        public LimitedGoodsCollection(IList<GoodRef> limits) {
            this.limits = limits.ToDictionary(g => g.Name, g => g.amount);
            reservedSpace = limits.ToDictionary(g => g.Name, g => 0);
        }

        public LimitedGoodsCollection(IList<Good> limits) {
            this.limits = limits.ToDictionary(g => g.name, g => g.amount);
            reservedSpace = limits.ToDictionary(g => g.name, g => 0);
        }


        /// <summary>
        /// Bypasses the reservation and limit checks by calling the base Add directly.
        /// </summary>
        public void ForceAdd(string goodName, int amount) {
            base.Add(goodName, amount);
        }

        /// <summary>
        /// Spends a reservation: ReserveSpace must already hold at least this amount for the name,
        /// and it is lowered as the goods come in. E.g. reserved 5, Add(name, 3) leaves reserved 2
        /// and the free count 3 higher.
        /// </summary>
        public override void Add(string goodName, int amount = 1) {
            if (DebugModes.Assertions) {
                Assert.IsTrue(CanStore(goodName, amount),
                              $"Can't store {new Good(goodName, amount)}!");

                Assert.IsTrue(reservedSpace[goodName] >= amount);
            }

            reservedSpace[goodName] -= amount;
            base.Add(goodName, amount);
        }

        /// <summary>
        /// Counts locked goods against the limit but ignores reservations. E.g. limit 10, free 4,
        /// locked 2: storing 4 is allowed (10 ≤ 10), storing 5 is not.
        /// </summary>
        public bool CanStore(string goodName, int amount) {
            if (!limits.ContainsKey(goodName)) return false;

            return GetFullAmount(goodName) + amount <= limits[goodName];
        }

        public int GetLimitLeft(string goodName) {
            return limits[goodName] - GetFullAmount(goodName);
        }

        /// <summary>
        /// True when full; otherwise each limited name needs its full amount plus reservation to
        /// reach its limit. E.g. limit 10, full 6, reserved 4 passes; reserved 3 does not.
        /// </summary>
        public bool IsAllReserved() {
            if (IsFull()) return true;

            foreach ((string name, int limit) in limits) {
                if (GetFullAmount(name) + GetReservedAmount(name) < limit) return false;
            }

            return true;
        }

        /// <summary>
        /// With no limits at all the loop is empty and this returns true.
        /// </summary>
        public bool IsFull() {
            foreach ((string name, int limit) in limits) {
                if (GetFullAmount(name) < limit) return false;
            }

            return true;
        }

        public void ReserveSpace(Good good) {
            ReserveSpace(good.name, good.amount);
        }

        /// <summary>
        /// Names with no limit have no reservedSpace entry, so this throws
        /// KeyNotFoundException for them.
        /// </summary>
        public void ReserveSpace(string goodName, int amount) {
            if (DebugModes.Assertions) {
                Assert.IsTrue(CanReserve(goodName, amount), $"Can't reserve {new Good(goodName, amount)}");
            }

            reservedSpace[goodName] += amount;
        }

        /// <summary>
        /// Iterates over a copied key list so the dictionary is not written while its own key
        /// collection is being enumerated.
        /// </summary>
        public void UnreserveAllSpace() {
            foreach (string goodName in reservedSpace.Keys.ToList()) {
                reservedSpace[goodName] = 0;
            }
        }

        public void UnreserveSpace(Good good) {
            UnreserveSpace(good.name, good.amount);
        }

        /// <summary>
        /// Lowers the reservation by amount; an unknown name throws KeyNotFoundException.
        /// </summary>
        public void UnreserveSpace(string goodName, int amount) {
            if (DebugModes.Assertions) {
                Assert.IsTrue(limits[goodName] >= amount, $"Can't unreserve {new Good(goodName, amount)}");
            }

            reservedSpace[goodName] -= amount;
        }

        public bool CanReserve(string goodName, int amount) {
            return GetUnreservedSpaceLeft(goodName) >= amount;
        }

        public bool CanReserveAny(string goodName) {
            return CanReserve(goodName, 1);
        }

        public int GetReservedAmount(string goodName) {
            if (DebugModes.Assertions) {
                Assert.IsTrue(limits.ContainsKey(goodName), "This collection can't handle " + goodName);
            }

            return reservedSpace[goodName];
        }

        /// <summary>
        /// Room not yet stored, locked or promised. E.g. limit 10, full amount 6, reserved 3 leaves
        /// 1, so CanReserve(name, 1) is true and CanReserve(name, 2) false.
        /// </summary>
        public int GetUnreservedSpaceLeft(string goodName) {
            if (DebugModes.Assertions) {
                Assert.IsTrue(limits.ContainsKey(goodName), "This collection can't handle " + goodName);
            }

            return limits[goodName] - (GetFullAmount(goodName) + GetReservedAmount(goodName));
        }

        /// <summary>
        /// A new name gets a limit and a reservedSpace entry starting at zero.
        /// </summary>
        public void UpdateLimits(string goodName, int limit) {
            limits[goodName] = limit;
            if (!reservedSpace.ContainsKey(goodName)) reservedSpace.Add(goodName, 0);
        }
        #endregion
    }
}
