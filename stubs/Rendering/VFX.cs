// Stand-in for the engine's visual effect graphs (UnityEngine.VFX): an effect holds the values set on its exposed
// properties. Nothing is simulated or drawn.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float f) => floats[name] = f;
    }
}
