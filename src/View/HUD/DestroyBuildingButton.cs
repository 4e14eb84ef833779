/*
 * A click on the button and the removal input both lead to the same ModeService
 * building-destruction call. The input is checked once per frame, and the click subscription is
 * disposed with this component.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class DestroyBuildingButton : GameMB
    {
        [SerializeField] Button button;

        void Start()
        {
            SetUpButton();
            SetUpUpdate(UpdateInput, true);
        }

        void SetUpButton()
        {
            button.OnClickAsObservable().Subscribe(_ => ExecuteMode()).AddTo(this);
        }


        void UpdateInput()
        {
            if (InputService.WasTriggered(InputConfig.RemovalButton))
                ExecuteMode();
        }

        void ExecuteMode() => ModeService.BuildingDestructionButtonClicked();
    }
}
