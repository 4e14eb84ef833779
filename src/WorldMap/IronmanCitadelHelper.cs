/*
 * Clickable object that starts the ironman cutscene. A slow update enables its collider and
 * highlight only in ironman mode, after the ironman run is won, before the cutscene is seen and
 * while no popup is open. A click disables the collider and starts loading the cutscene without
 * awaiting it.
 */
using Cysharp.Threading.Tasks;
using Rendania.Services.IO;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.WorldMap {
  public class IronmanCitadelHelper : WorldMB, IPointerClickHandler {

    [SerializeField] GameObject highlight;
    [SerializeField] Collider2D clickCollider;

    void Start() {
      SetUpSlowUpdate(SlowUpdate);
    }

    public void OnPointerClick(PointerEventData eventData) {
      // A popup may have opened since the last slow update, so the check is repeated here.
      if (MB.PopupsService.AnyPopupActive()) return;
      clickCollider.enabled = false;
      PlayCutscene();
    }

    void PlayCutscene()
      => MB.Controller.LoadIronmanCutscene().Forget();

    void SlowUpdate() {
      clickCollider.enabled = ShouldBeInteractable();
      highlight.SetActive(clickCollider.enabled);
    }

    bool ShouldBeInteractable()
      => MB.IsIronman
      && MB.IronmanService.IsIronmanWon()
      && !MB.IronmanService.HasSeenCutscene()
      && !MB.PopupsService.AnyPopupActive();

    #region UnityEditor

    void EditorSetUp() {
      this.EnsureComponent(clickCollider, out clickCollider);
      EnsureComponent(highlight, out highlight, "Highlight");
    }

    #endregion
  }
}
