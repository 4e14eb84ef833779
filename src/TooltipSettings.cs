/*
 * Serializable tooltip configuration for placement and the scale-in animation. Tooltip and
 * WorldTooltip read it, and the MonoBehaviour wrapper lets one tooltip object carry settings that
 * replace the global ones.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Rendania
{
	[Serializable]
	public class TooltipSettings
	{
		[Header("Position")]
		public bool forceAwayFromEdge;

		[Header("Animation")]
		public bool overrideDelay;
		public float showDelay;
		public bool noAnimation;

		public AnchorPresets tooltipPivot = AnchorPresets.BottonCenter;
		public AnchorPresets targetAllign = AnchorPresets.TopCenter;
		public Vector2 positionOffset = Vector2.zero;
		public float showSpeed = 0.15f;
		public Ease showEasing = Ease.OutQuad;
	}

	[Serializable]
	public class TooltipSettingsOverride : MonoBehaviour
	{
		public TooltipSettings settings;
	}
}
