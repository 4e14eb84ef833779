// The start (host/): the app's tools in scene 1: the recording directors with their Cinemachine rigs (debug builds),
// the overlay camera, the lighting controller, the reloader that follows a change of language and the game menu's options popup.
using System;
using Cinemachine;
using Rendania.Controller;
using Rendania.Controller.Corsair;
using Rendania.Tools.Recording;
using Rendania.View;
using Rendania.View.Popups;
using Rendania.View.Utils;
using UnityEngine;

namespace Rendania.Host
{
    public static partial class Program
    {
        static void GameTools(GameObject game, GameObject hud, Camera camera)
        {
            Child(game, "CorsairGameController").AddComponent<CorsairGameController>();
            hud.AddComponent<LanguageGameReloader>();
            Set(hud.GetComponentInChildren<GameMenuPopup>(true), "optionsPopup", Options(hud));

            // the overlay camera over the main one, whose culling mask shows and hides the UI layers
            var overlay = Child(camera.gameObject, "OverlayCamera");
            game.GetComponent<GameControllerReferences>().overlayCamera = overlay.AddComponent<Camera>();
            Set(overlay.AddComponent<CameraRegister>(), "cam", overlay.GetComponent<Camera>());

            // the shots: a virtual camera a kind, following the shared target, each with one clip that times the shot
            camera.gameObject.AddComponent<CinemachineBrain>().enabled = false;
            var recording = Inactive("RecordingDirector");
            var target = Child(recording, "CameraTarget").transform;
            var kinds = new[] { typeof(OrbitHearthOperator), typeof(ZoomHearthOperator), typeof(OrbitRandomBuildingOperator),
                typeof(ZoomRandomBuildingOperator), typeof(OrbitRandomVillagerOperator), typeof(FollowRandomVillagerOperator) };
            var operators = Array.ConvertAll(kinds, kind =>
            {
                var go = Child(recording, kind.Name);
                var op = (CameraOperator)go.AddComponent(kind);
                var clip = new AnimationClip { name = kind.Name.Replace("Operator", ""), length = 4 };
                go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { clip } };
                Set(op, "animator", go.GetComponent<Animator>());
                Set(op, "virtualCamera", VirtualCamera<CinemachineTransposer>(go, "VirtualCamera"));
                return op;
            });
            Set(recording.AddComponent<RecordingDirector>(), "target", target);
            Set(recording.GetComponent<RecordingDirector>(), "operators", operators);
            recording.SetActive(true);

            // the timelapse rig: its own camera and brain, an orbiting and a zooming virtual camera about its target
            var timelapse = Inactive("TimelapseRecordingDirector");
            var director = timelapse.AddComponent<TimelapseRecordingDirector>();
            Set(director, "target", Child(timelapse, "TimelapsTarget").transform);
            var timelapseCamera = Child(Child(timelapse, "Rotator"), "TimelapsCamera");
            timelapseCamera.AddComponent<Camera>();
            Set(director, "brain", timelapseCamera.AddComponent<CinemachineBrain>());
            var orbiter = VirtualCamera<CinemachineOrbitalTransposer>(timelapse, "TimelapsOrbiter");
            var zoomer = VirtualCamera<CinemachineTransposer>(timelapse, "TimelapsZoomer");
            orbiter.Priority = zoomer.Priority = 10; // above the shots' cameras (0, 1 while live)
            Set(director, "orbiterCamera", orbiter);
            Set(director, "zoomerCamera", zoomer);
            timelapse.SetActive(true);
        }

        static CinemachineVirtualCamera VirtualCamera<TBody>(GameObject parent, string name) where TBody : CinemachineTransposer
        {
            var go = Child(parent, name);
            Child(go, "Body").AddComponent<TBody>();
            return go.AddComponent<CinemachineVirtualCamera>();
        }
    }
}
