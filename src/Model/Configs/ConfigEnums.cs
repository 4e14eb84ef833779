/*
 * Build platform and build type enums; Dev is an alias of InternalDevelopment, so both are 1.
 */
using Rendania.Buildings;
using Rendania.Characters;
using Rendania.Controller;
using Rendania.Model.Effects;
using Rendania.WorldMap;

namespace Rendania.Model.Configs
{
	public enum BuildPlatform
	{
		Clean = 0,
		Steam = 1,
		GOG = 2,
		Epic = 3,
		Microsoft = 4
	}

	public enum BuildType
	{
		Development = 0,
		InternalDevelopment = 1,
		Dev = InternalDevelopment,
		Release = 2
	}
}
