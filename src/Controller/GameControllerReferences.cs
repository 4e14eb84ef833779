/*
 * Holds scene-assigned cameras, camera controller, HUD canvas and prefabs that the game controller
 * exposes through its properties.
 */
using Rendania.Model;
using Rendania.View.Cameras;
using UnityEngine;

namespace Rendania.Controller
{
    public class GameControllerReferences : MonoBehaviour
    {
        public Camera mainCamera;
        public Camera overlayCamera;
        public CameraController cameraController;
        public Canvas HUD;
        public GamePrefabs prefabs;
        
    }
}
