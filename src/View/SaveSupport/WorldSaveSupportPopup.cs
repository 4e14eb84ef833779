/*
 * Popup driven by the save-support service's world-resolve stream. Each non-null completion source
 * is stored and the popup animates in. Confirm hides the popup and completes the stored source,
 * which releases whatever awaits it.
 */
using Cysharp.Threading.Tasks;
using Rendania.View.Popups;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.SaveSupport
{
  public class WorldSaveSupportPopup : Popup
  {
    [SerializeField] Button confirmButton = default;

    /// <summary>
    /// Holds only the most recent source, which is replaced on each emission.
    /// </summary>
    UniTaskCompletionSource taskCompletion;

    protected override void Start()
    {
      confirmButton.AddCallback( Confirm );
      MB.SavesSupportService.WorldResolveTask
          .Where( t => t != null )
          .Subscribe( Show )
          .AddTo( this );
    }

    private void Show( UniTaskCompletionSource taskCompletion )
    {
      this.taskCompletion = taskCompletion;
      AnimateShow();
    }

    private void Confirm()
    {
      Hide();
      // TrySetResult returns false instead of throwing when the source is already completed.
      taskCompletion.TrySetResult();
    }

    protected override GameObject GetMainParent()
    {
      return content.gameObject;
    }

    protected override void EditorSetUp()
    {
      base.EditorSetUp();
      this.EnsureComponent( confirmButton, out confirmButton, "Content/Confirm" );
    }
  }
}
