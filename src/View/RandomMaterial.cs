/*
 * On Awake, gives the mesh a material picked at random from the array, using one static Random
 * shared by all instances.
 */
using UnityEngine;
using System;

namespace Rendania.View {
    public class RandomMaterial : MonoBehaviour {

        [SerializeField] Material[] materials = default;
        [SerializeField] MeshRenderer mesh = default;

        static System.Random rng = new System.Random();


        void Awake() {
            mesh.material = materials.RandomElement(rng);
        }

    }
}
