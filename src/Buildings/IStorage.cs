/*
 * Storage contract built on a LockedGoodsCollection. Goods are stored, locked under an integer
 * owner id, and later released or taken by that id. Amounts are queried by good name.
 */
using System.Collections.Generic;
using Rendania.Model;

namespace Rendania.Buildings
{
	public interface IStorage
	{
		public Building Owner { get; }
		public LockedGoodsCollection Goods { get; }

		public void Store(Good good);
		public void Store(IList<Good> goods);
		public void Lock(int owner, Good good);
		public void Release(int owner);
		public void SafeRelease(int owner);
		public int GetAmount(string goodName);
		public int GetAmountWithLimit(string goodName);
		public Good Take(int owner);
	}
}
