/*
 * Shows one reward of a goal and marks whether the goal is done. SetUp passes the reward to the
 * nested simple reward slot and shows the checkmark only for a completed goal. It also puts the
 * shared greyscale material on the icon when completed, and sets the material back to null
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Cysharp.Threading.Tasks;
using Rendania.Model.Goals;
using Rendania.Model.Meta;
using Rendania.Model.State;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.Popups;
using Rendania.View.UI;

namespace Rendania.WorldMap.UI.Goals
{
    public class GoalRewardSlot : MB, ISlot
    {
        [SerializeField] private Image icon;
        [SerializeField] private GameObject checkmark;
        [SerializeField] private MetaRewardSimpleSlot slot;

        public void SetUp(MetaRewardModel reward, bool isCompleted)
        {
            SetUpSlot(reward);
            SetUpCheckmark(isCompleted);
            SetUpIcon(isCompleted);
        }

        private void SetUpSlot(MetaRewardModel reward)
        {
            slot.SetUp(reward);
        }

        private void SetUpCheckmark(bool isCompleted)
        {
            checkmark.SetActive(isCompleted);
        }

        private void SetUpIcon(bool isCompleted)
        {
            icon.material = isCompleted
                ? MB.Prefabs.UIGreyscaleMaterial
                : null;
        }

        /// <summary>
        /// Resolves the serialized references: the reward slot is looked up with no child path, and
        /// the icon and checkmark by child name.
        /// </summary>
        private void EditorSetUp()
        {
            this.EnsureComponent(slot, out slot);
            this.EnsureComponent(icon, out icon, "Icon");
            EnsureComponent(checkmark, out checkmark, "Checkmark");
        }
    }
}
