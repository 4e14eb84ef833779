/*
 * Auto payment modes: None = 0, then Instant and End.
 */
using Rendania.Tile;
using Rendania.Model.Meta;
using Rendania.Characters.Villagers;
using Rendania.Model.UI;

namespace Rendania.Model.State
{
	public enum AutoPaymentType
	{
		None,
		Instant,
		End
	}
}
