/*
 * Keeps its object active only while the main tutorial is unfinished and the current phase is
 * earlier than activeUntil, re-checking on every phase change once the meta controller is ready.
 */
using Rendania.Tutorial.Model;
using UniRx;
using UnityEngine;

namespace Rendania.Tutorial.Views
{
    public class TutorialObject : GameMB
    {
        [Header("Activation")]
        [SerializeField] private TutorialPhase activeUntil = TutorialPhase.Tut2Input;

        private void Start()
        {
            CallWhenMetaControllerReady(SetUp);
        }

        private void SetUp()
        {
            TutorialService.Phase.Subscribe(_ => Refresh()).AddTo(this);
        }

        private void Refresh()
        {
            SetActive(!TutorialService.IsMainFinished() && TutorialService.Phase.Value < activeUntil);
        }
    }
}
