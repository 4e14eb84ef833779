/*
 * Narration pose kinds, with Neutral = 0 as the default through Gone = 7 in declaration order.
 */
using Sirenix.OdinInspector;
using UnityEngine;

using Rendania.Characters.Villagers;
using Rendania.Controller;
using Rendania.Controller.Generator;
using Rendania.Traits;
using Rendania.Model.Effects;

namespace Rendania.Model.Narration
{
	public enum PoseType
	{
		Neutral,
		Sad,
		Happy,
		Shocked,
		Proud,
		Angry,
		Thoughtful,
		Gone
	}
}
