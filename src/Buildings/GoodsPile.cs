/*
 * Shows a goods stack by enabling the first amount meshes and hiding the rest, so any amount above
 * MaxAmount shows a full stack.
 */
using DG.Tweening;
using Rendania.View.Utils;
using UnityEngine;

namespace Rendania.Buildings {
public class GoodsPile : GameMB {

    [SerializeField]
    MeshRenderer[] meshes;

    public int MaxAmount => meshes.Length;

    public void Show(int amount) {
        int i = 0;
        for (; i < amount && i < meshes.Length; i++) {
            meshes[i].SetActive(true);
        }
        this.HideRest(meshes, i);
    }

    void EditorSetUp() {
        this.EnsureArray(meshes, out meshes);
    }
}
}
