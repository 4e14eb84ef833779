/*
 * Extends the need preview slot with a counter that shows the amount from the need's presentation,
 * set again on every SetUp.
 */
using Rendania.Model;
using Rendania.View.UI.Wiki;
using TMPro;
using UnityEngine;

namespace Rendania.View.Popups.Consumption
{
  public class NeedGameSlot : NeedPreviewSlot
  {

    [SerializeField] TMP_Text counter;

    public override void SetUp (NeedModel model)
    {
      base.SetUp(model);
      SetUpCounter(model);
    }

    void SetUpCounter (NeedModel model)
    {
      counter.text = model.presentation.GetAmount().ToString();
    }

    protected override void EditorSetUp ()
    {
      base.EditorSetUp();
      this.EnsureComponent(counter, out counter, "Counter");
    }

  }
}
