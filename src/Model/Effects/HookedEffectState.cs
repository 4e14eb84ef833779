/*
 * Runtime state of one applied hooked effect: model name, context, removal flag, and one HookState
 * per hook holding int and float progress, fire count and last fire time.
 */
namespace Rendania.Model.Effects {
  public class HookedEffectState {
    public bool isRemovalHook;

    public string model;
    public EffectContextType contextType;
    public int contextId;
    public HookState[] hooks;
  }

  public class HookState {
    public bool initialized;
    public HookLogicType type;
    public int totalAmount;
    public int currentAmount;
    public float totalFloatAmount;
    public float currentFloatAmount;
    public int firedAmount;
    public float lastFireTime;
  }
}
