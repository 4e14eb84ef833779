/*
 * Toggles rendering options at runtime: hard shadows on the light tagged MainLight, the global
 * quality shadow setting, and URP post-processing and antialiasing on the main camera. Every get
 * and set repeats the light or camera lookup, and nothing is cached.
 */
using Rendania.Map;
using Rendania.Model;
using Rendania.Services;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Light = UnityEngine.Light;

namespace Rendania.Tools.Runtime
{
	public class SettingsRuntimeTools : Serviceable
	{
		public static bool ShadowsAlt { get => GetLight().shadows != LightShadows.None; set => GetLight().shadows = value ? LightShadows.Hard : LightShadows.None; }
		public static bool Shadows { get => QualitySettings.shadows != ShadowQuality.Disable; set => QualitySettings.shadows = value ? ShadowQuality.HardOnly : ShadowQuality.Disable; }
		public static bool PostProcess { get => GetCameraData().renderPostProcessing; set => GetCameraData().renderPostProcessing = value; }
		/// <summary>
		/// The int is cast straight to AntialiasingMode with no range check.
		/// </summary>
		public static int Antyaliasing { get => (int)GetCameraData().antialiasing; set => GetCameraData().antialiasing = (AntialiasingMode)value; }

		/// <summary>
		/// Sets receiveShadows on every MeshRenderer under each natural resource;
		/// GetComponentsInChildren skips inactive children by default.
		/// </summary>
		public static void OptimalTreesReceive(bool value) {
			foreach (var resource in ResourcesService.NaturalResources.Values) {
				var renderers = resource.GetComponentsInChildren<MeshRenderer>();
				foreach (var renderer in renderers) {
					renderer.receiveShadows = value;
				}
			}
		}

		private static UniversalAdditionalCameraData GetCameraData() { return GameController.MainCamera.GetUniversalAdditionalCameraData(); }

		/// <summary>
		/// Needs an active object tagged MainLight with a Light component; FindGameObjectWithTag
		/// returns null when none is found.
		/// </summary>
		private static Light GetLight() { return GameObject.FindGameObjectWithTag("MainLight").GetComponent<Light>(); }
	}
}
