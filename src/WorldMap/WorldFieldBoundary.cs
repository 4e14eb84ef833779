/*
 * Coloured outline piece for world fields. SetUp tints every sprite renderer and activates the
 * object, and Hide deactivates it. The editor button fills the renderer array.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rendania.WorldMap {
public class WorldFieldBoundary : WorldMB {
    [SerializeField] SpriteRenderer[] renderers;

    public void SetUp(Color color) {
        foreach (var sr in renderers) {
            sr.color = color;            
        }
        SetActive(true);
    }

    public void Hide() => SetActive(false);

    [Button]
    void EditorSetUp() {
        this.EnsureArray(renderers, out renderers);
    }
}
}
