/*
 * Once the game is ready, assigns the blackboard's clouds material as the shared material of the
 * referenced renderer.
 */
using UnityEngine;

namespace Rendania.View.Cameras
{
	public class CloudsMaterialHelper : GameMB
	{
		
		// Required refs
		[SerializeField] Renderer cloudsRenderer;

		void Start () 
		{
			CallWhenGameReady(SetUp);
		}

		void SetUp()
		{
			cloudsRenderer.sharedMaterial = GameBlackboardService.CloudsMaterial.Value;
		}

		void EditorSetUp()
		{
			this.EnsureComponent(cloudsRenderer, out cloudsRenderer);
		}
	}
}
