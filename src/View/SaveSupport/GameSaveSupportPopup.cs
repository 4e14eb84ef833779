/*
 * Popup driven by the save-support service's game-resolve stream. Each non-null completion source
 * is stored and shows the popup. The popup lists the current run's meta-currency rewards in pooled
 * slots and shows the modifier reward slot only when the config grants it. Confirm hides the popup
 * and completes the stored source, which lets whatever awaits it continue.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.View.Popups;
using Rendania.WorldMap.UI;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.SaveSupport
{
  public class GameSaveSupportPopup : Popup
  {
    [SerializeField] Button confirmButton = default;
    [SerializeField] GameObject modifierRewardSlot = default;
    [SerializeField] List<MetaCurrencySlot> currencySlots = default;

    /// <summary>
    /// Only the latest source is kept, so a new emission replaces it.
    /// </summary>
    UniTaskCompletionSource taskCompletion;

    protected override void Start()
    {
      confirmButton.AddCallback( Confirm );
      MB.SavesSupportService.GameResolveTask
          .Where( t => t != null )
          .Subscribe( Show )
          .AddTo( this );
    }

    private void Show( UniTaskCompletionSource taskCompletion )
    {
      this.taskCompletion = taskCompletion;
      SetUpSlots();
      SetUpModifierReward();

      AnimateShow();
    }

    private void SetUpSlots()
    {
      // Counts the slots used: one per reward, in order. For example, with 2 rewards and 4 slots,
      // slots 0 and 1 are set up and HideRest hides slots 2 and 3.
      int createdIdx = 0;

      foreach ( MetaCurrency currency in MB.MetaStateService.SavesSupport.currentRunRewards )
        this.GetOrCreate( currencySlots, createdIdx++ ).SetUp( currency, false );

      this.HideRest( currencySlots, createdIdx );
    }

    private void SetUpModifierReward()
    {
      modifierRewardSlot.SetActive( MB.Settings.savesSupportConfig.grantModifierReward );
    }

    private void Confirm()
    {
      Hide();
      // TrySetResult returns false instead of throwing when the source is already completed, so a
      // repeated confirm does no harm.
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
      this.EnsureComponent( modifierRewardSlot, out modifierRewardSlot, "Content/Slots/ModifierReward" );
      this.EnsureArray( currencySlots, out currencySlots );
    }
  }
}
