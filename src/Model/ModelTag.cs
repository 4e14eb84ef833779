/*
 * Empty asset type used only as a tag, as in GoodModel.tags.
 */
using UnityEngine;

namespace Rendania.Model {

	[CreateAssetMenu(menuName = "Rendania/Tag")]
	public class ModelTag : SO { }
}
