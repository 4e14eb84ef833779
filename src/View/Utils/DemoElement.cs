/*
 * Deactivates its GameObject at Start when the current build, demo or full game, is not one it is
 * marked for; with both flags false it is always hidden.
 */
using UnityEngine;

namespace Rendania.View.Utils
{
    public class DemoElement : MB
    {
        [SerializeField] private bool inDemo;
        [SerializeField] private bool inFullGame;

        void Start()
        {
            if (!inDemo && Build.isDemo) SetActive(false);
            if (!inFullGame && !Build.isDemo) SetActive(false);
        }
    }
}
