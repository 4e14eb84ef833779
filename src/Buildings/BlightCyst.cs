/*
 * Keeps a blight cyst's visibility and open/closed animation in step with its saved state and with
 * the blight service. SetUp hands in the CystState; ActivateCyst and Burn change its active flag
 * and show or hide the object. Start subscribes to the service's activation and deactivation
 * events, and to the blackboard's blight material, which is copied onto every mesh. Opening waits
 * a random delay before setting the animator's "IsActive" bool, while closing sets it at once.
 * GetAnimHook gives workers a pose at the cyst, or the building's construction hook when the
 * cyst's own hook can't be reached.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.MapObjects;
using UniRx;
using UnityEngine;

namespace Rendania.Buildings {
public class BlightCyst : GameMB {
  #region Scene
    [SerializeField] Animator animator;

    [SerializeField] Transform animHook;
    [SerializeField] Renderer[] meshes;
  #endregion

    /// <summary>
    /// Null until SetUp runs, which OnEnable checks; ActivateCyst and Burn write its active flag
    /// directly.
    /// </summary>
    CystState state;

    /// <summary>
    /// Every subscription is tied to this object's lifetime through AddTo(this).
    /// </summary>
    void Start() {
      GameMB.BlightService.OnCystsActivation
            .WhenActive(this)
            .Subscribe(OnActivation)
            .AddTo(this);
      GameMB.BlightService.OnCystsDeactivation
            .WhenActive(this)
            .Subscribe(OnDeactivation)
            .AddTo(this);
      GameMB.GameBlackboardService.BlightMaterial
            .Subscribe(SetMaterial)
            .AddTo(this);
    }

    /// <summary>
    /// The animator is only synced for an active cyst, since an inactive one is hidden by
    /// SetActive(false).
    /// </summary>
    public void SetUp(CystState state) {
      this.state = state;
      SetActive(state.active);
      if (state.active) {
        SetUpAnimation();
      }
    }

    public void ActivateCyst() {
      state.active = true;
      SetActive(true);
      SetUpAnimation();
    }

    /// <summary>
    /// Only the flag and visibility change; the animator keeps whatever "IsActive" value it had.
    /// </summary>
    public void Burn() {
      state.active = false;
      SetActive(false);
    }

    void OnActivation() {
      AnimateOpen().Forget();
    }

    void OnDeactivation() {
      AnimateClose();
    }

    /// <summary>
    /// Each cyst draws its own delay from the configured range, so cysts open at different moments;
    /// the destroy token ends the wait if the object is destroyed first.
    /// </summary>
    async UniTask AnimateOpen() {
      await Tasks.DelaySec(MB.Settings.blightConfig.cystAnimationDelayRange.Random(), GetDestroyToken());
      animator.SetBool("IsActive", true);
    }

    void AnimateClose() {
      animator.SetBool("IsActive", false);
    }

    /// <summary>
    /// Uses the service's global state, not this cyst's own active flag.
    /// </summary>
    void SetUpAnimation() {
      animator.SetBool("IsActive", GameMB.BlightService.AreCystsActive());
    }

    void SetMaterial(Material material) {
      foreach (var mesh in meshes) {
        mesh.sharedMaterial = material;
      }
    }

    /// <summary>
    /// If the hook is out of map bounds or its grid cell isn't traversable, the building's
    /// construction hook is used instead.
    /// </summary>
    public Pose GetAnimHook(Building building) {
      return !IsReachable(animHook) ? building.GetHookFor(AnimHookType.Construction) : animHook.GetPose();
    }

    bool IsReachable(Transform hook) {
      return GameMB.MapService.InBounds(hook.position) &&
             GameMB.MapService.IsTraversable(hook.position.ToGrid());
    }

    /// <summary>
    /// Re-syncs the animator with the service each time the object is enabled; skipped before SetUp
    /// because state is still null.
    /// </summary>
    void OnEnable() {
      if (state != null) {
        SetUpAnimation();
      }
    }
  #region Editor

    /// <summary>
    /// Editor helper that fills the serialized references, passing the names "Cyst" and "AnimHook"
    /// for the animator and the hook.
    /// </summary>
    void EditorSetUp() {
      this.EnsureComponent(out animator, "Cyst");
      this.EnsureComponent(out animHook, "AnimHook");
      this.EnsureArray(out meshes);
    }
  #endregion
}
}
