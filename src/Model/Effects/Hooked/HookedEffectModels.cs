/*
 * Hooked-effect enums: the kind of source for a hooked value, and a TextArgType that inserts
 * DisplayName at 2.
 */
using Rendania.Buildings;
using Rendania.Model.Effects.Hooked;
using Rendania.Controller.Generator;
using Rendania.Controller.Effects;
using Rendania.Services;

namespace Rendania.Model.Effects.Hooked
{
	public enum SourceType
	{
		Hook,
		InstantEffect,
		HookedEffect,
		RemovalHook
	}

	public enum TextArgType
	{
		Amount,
		Description,
		DisplayName,
		RawAmount,
		NestedArg0,
		NestedArg1,
		NestedArg2,
		NestedArg3
	}
}
