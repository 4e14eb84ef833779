/*
 * Debug-only tool that, when toggled, hands the main camera to Cinemachine and lets camera
 * operators film the game one shot after another. Starting saves the camera pose, disables the
 * regular camera controller, enables the brain, starts recording and asks an operator to shoot;
 * each finished shot calls back to pick the next operator. Stopping restores the pose and
 * controller and cuts the running shot. Operators are drawn from building, villager or all pools
 * depending on what is selected in the UI.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Rendania.Buildings;
using Rendania.Buildings.UI;
using Rendania.Characters.UI;
using Rendania.Tools.Runtime;
using Rendania.View.Cameras;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Tools.Recording
{
    public class RecordingDirector : GameMB
    {
        private Camera MainCamera => GameController.MainCamera;
        private CameraController CameraController => GameController.CameraController;
        private CinemachineBrain Brain => GameController.MainCamera.GetComponent<CinemachineBrain>();

        /// <summary>
        /// Shared transform handed to every operator; operators move it and their virtual cameras
        /// follow it.
        /// </summary>
        [SerializeField] private Transform target;

        [SerializeField] private CameraOperator[] operators;

        /// <summary>
        /// Built once in Awake from active operators; later isActive changes do not affect them.
        /// </summary>
        private StandaloneRandomizer<CameraOperator> allOperators;
        private StandaloneRandomizer<CameraOperator> villagersOperators;
        private StandaloneRandomizer<CameraOperator> buildingsOperators;

        private bool isDirecting;


        private Pose originalCameraPose;
        private CameraOperator currentOperator;


        private void Awake() {
            CreateOperatorsList();
        }

        private void Start() {
            // Outside debug mode it calls SetActive(false) and returns, so no input is ever
            // polled.
            if (!IsDebugMode) {
                SetActive(false);
                return;
            }

            CallWhenGameReady(SetUp);
        }

        private void SetUp() {
            // The subscription is tied to this object's lifetime by AddTo.
            RXService.EveryUpdate()
                .Subscribe(_ => SelfUpdate())
                .AddTo(this);
        }

        private void CreateOperatorsList() {
            //each operator is added once per animation, so an operator with many animations is picked proportionally more often
            var all = new List<CameraOperator>();
            foreach (var op in operators) {
                if (!op.isActive) {
                    continue;
                }

                // E.g. an operator with 3 clips and one with 1 fill a pool of 4, so in each
                // randomizer round the first is drawn exactly 3 times.
                for (int i = 0; i < op.AnimationsCount; i++) {
                    all.Add(op);
                }
            }

            allOperators = new StandaloneRandomizer<CameraOperator>(all);

            var buildings = new List<CameraOperator>();
            foreach (var op in operators) {
                if (!op.isActive) {
                    continue;
                }

                // HasFlag tests bits, so an operator whose Target combines flags lands in both
                // pools.
                if (!HasFlag(op, RecordingTarget.Building)) {
                    continue;
                }

                for (int i = 0; i < op.AnimationsCount; i++) {
                    buildings.Add(op);
                }
            }

            buildingsOperators = new StandaloneRandomizer<CameraOperator>(buildings);

            var villagers = new List<CameraOperator>();
            foreach (var op in operators) {
                if (!op.isActive) {
                    continue;
                }

                if (!HasFlag(op, RecordingTarget.Villager)) {
                    continue;
                }

                for (int i = 0; i < op.AnimationsCount; i++) {
                    villagers.Add(op);
                }
            }

            villagersOperators = new StandaloneRandomizer<CameraOperator>(villagers);
        }


        /// <summary>
        /// The three dev inputs are checked independently, so several can act in one frame.
        /// </summary>
        private void SelfUpdate() {
            if (InputService.WasTriggered(InputConfig.RecordMode)) {
                SwitchDirecting();
            }
            
            if (InputService.WasTriggered(InputConfig.DevRec)) {
                RecordingRuntimeTools.Rec();
            }

            if (InputService.WasTriggered(InputConfig.DevController)) {
                RecordingRuntimeTools.ControllerSupport = !RecordingRuntimeTools.ControllerSupport;
            }
        }


        private void SwitchDirecting() {
            if (isDirecting) {
                StopDirecting();
                return;
            }

            StartDirecting();
        }

        private void StartDirecting() {
            SetActive(true);
            // Saved before the brain is enabled, since from then on Cinemachine drives the main
            // camera.
            originalCameraPose = new Pose(MainCamera.transform.position, MainCamera.transform.rotation);
            CameraController.enabled = false;
            Brain.enabled = true;
            // Set before PrepareOperator so that, if no operator can shoot and it calls
            // StopDirecting, the flag ends false.
            isDirecting = true;
            RecordingRuntimeTools.Rec(true);
            PrepareOperator();
        }

        private void StopDirecting() {
            SetActive(false);
            MainCamera.transform.position = originalCameraPose.position;
            MainCamera.transform.rotation = originalCameraPose.rotation;
            Brain.enabled = false;
            CameraController.enabled = true;
            isDirecting = false;
            RecordingRuntimeTools.Rec(false);
            // Cut comes last: its callback reaches OnShotFinished, which returns because
            // isDirecting is already false, so no new shot starts.
            StopOperator();
        }


        private void PrepareOperator() {
            if (DebugModes.Assertions) {
                // OnShotFinished and StopOperator clear the field before a new shot is prepared.
                Assert.IsNull(currentOperator);
            }

            // This checks all operators; if the random pick below cannot shoot, one that can is
            // used instead.
            if (!AnyOperatorCanShoot()) {
                Log.Warning("[REC] No operator can shoot!");
                StopDirecting();
                return;
            }

            currentOperator = GetNextOperator();
            if (!currentOperator.CanShoot()) {
                // Descending on isActive puts active operators first; an inactive one is used only
                // if no active one can shoot. This choice ignores the selected building or
                // villager.
                currentOperator = operators.Where(o => o.CanShoot()).OrderByDescending(o => o.isActive).First();
            }

            currentOperator.Shoot(target, OnShotFinished);
        }

        private void StopOperator() {
            if (currentOperator == null) {
                return;
            }

            currentOperator.Cut();
            currentOperator = null;
        }

        /// <summary>
        /// Passed to each operator's Shoot and called from its Cut, this chains shots until
        /// directing stops.
        /// </summary>
        public void OnShotFinished() {
            if (!isDirecting) {
                return;
            }

            currentOperator = null;
            PrepareOperator();
        }

        private CameraOperator GetNextOperator() {
            // The building selection is checked first, so it wins when both panels have a
            // selection.
            if (IsBuildingPicked()) {
                return buildingsOperators.GetRandom();
            }

            if (IsVillagerPicked()) {
                return villagersOperators.GetRandom();
            }

            return allOperators.GetRandom();
        }

        private bool IsVillagerPicked() {
            return VillagerPanel.current != null;
        }

        private bool IsBuildingPicked() {
            return BuildingPanel.currentBuilding != null;
        }

        private bool AnyOperatorCanShoot() {
            return operators.Any(o => o.CanShoot());
        }

        private bool HasFlag(CameraOperator co, RecordingTarget flag) {
            return (co.Target & flag) != 0;
        }

        private void EditorSetUp() {
            this.EnsureComponent(target, out target, "CameraTarget");
            this.EnsureArray(operators, out operators);
        }
    }
}
