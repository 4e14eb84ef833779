/*
 * Shows one goal's icon, and while the pointer is over it, shows the shared model tooltip with the
 * goal's name, label, description and icon, anchored to this slot. SetUp stores the goal, moves
 * the slot to the end of its siblings and activates it.
 */
using Rendania.Model.Goals;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.Goals
{
  public class StaticGoalSlot : MB
  {
    [SerializeField] private Image icon;
    [SerializeField] private TooltipTrigger trigger;
    private GoalModel goal;

    private void Start()
    {
      StartTriggers();
    }
    private void StartTriggers()
    {
      trigger.OnPointerEnter.Subscribe(OnPointerEnter).AddTo(this);
      trigger.OnPointerExit.Subscribe(OnPointerExit).AddTo(this);
    }

    public void SetUp(GoalModel goal)
    {
      this.goal = goal;
      SetUpIcon();
      SetAsLast();
      Activate();
    }

    private void SetUpIcon()
    {
      icon.sprite = goal.icon;
    }
    private void OnPointerEnter()
    {
      // Reads the goal stored by the latest SetUp, so the tooltip follows whichever goal the slot
      // is currently showing.
      MB.TooltipsService.Get<ModelTooltip>().Show(RectTransform, goal.displayName.Text, goal.label.displayName.Text, goal.Description, goal.icon);
    }

    private void OnPointerExit()
    {
      MB.TooltipsService.Get<ModelTooltip>().Hide(RectTransform);
    }

    private void EditorSetUp()
    {
      this.EnsureComponent(trigger, out trigger);
      this.EnsureComponent(icon, out icon, "Icon");
    }
  }
}
