/*
 * One entry of a decoration set, carrying the model whose unlock state decides whether it shows.
 */
using Rendania.WorldMap;

namespace Rendania.WorldMap.UI
{
	public class HomeDecorationSetElement : WorldMB
	{
		public CapitalHomeDecorationModel model;
	}
}
