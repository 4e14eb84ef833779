/*
 * World map controller contract exposing world services, the main camera, the world camera
 * controller and references.
 */
using Rendania.View.Cameras;
using UnityEngine;
using Rendania.Model;
using Rendania.Services.World;

namespace Rendania.Controller
{
	public interface IWorldController
	{
		public IWorldServices WorldServices { get; }
		public Camera MainCamera { get; }
		public WorldCameraController CameraController { get; }
		public WorldRefs Refs { get; }
	}
}
