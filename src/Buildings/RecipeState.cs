/*
 * Serializable per-recipe settings: the recipe model name, its priority, when it was last picked,
 * and an active flag that starts true; the empty constructor allows deserialization.
 */
using Rendania.Model;
using Newtonsoft.Json;

namespace Rendania.Buildings {
public class RecipeState {
    public string model;
    public int    prio;
    public float  lastPicked;
    public bool   active = true;

    public RecipeState() { }

    public RecipeState(string model) {
      this.model         = model;
    }
}
}
