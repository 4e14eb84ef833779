/*
 * Any model that exposes an icon sprite.
 */
using Rendania.Model.Configs;
using UnityEngine;

namespace Rendania.Model
{
	public interface IPreviewableModel
	{
		public Sprite Icon { get; }
	}
}
