/*
 * Defines a meta currency backed by a GoodModel, which supplies its display name, simple
 * description, order and icon. metaValueRate and worldMapIcon belong to this asset alone.
 */
using UnityEngine;

namespace Rendania.Model {
	[CreateAssetMenu(menuName = "Rendania/Meta Currency")]
	public class MetaCurrencyModel : SO, IPreviewableModel {

		public GoodModel good;
		public Sprite worldMapIcon;
		public int metaValueRate = 1;

		public string DisplayName => good.displayName.Text;
		public string Description => good.SimpleDescription;
		public int Order => good.order;
		public Sprite Icon => good?.icon;

		string NewName {
			get => Name;
			set => Rename(value);
		}
	}
}
