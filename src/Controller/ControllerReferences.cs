/*
 * Holds inspector-assigned references to settings, prefabs, sound references, the sound manager,
 * the loading screen and the error popup, and has no behaviour of its own.
 */
using Rendania.Model;
using Rendania.Model.Sound;
using Rendania.Sound;
using Rendania.View.Loading;
using UnityEngine;

namespace Rendania.Controller
{
    public class ControllerReferences : MonoBehaviour
    {
        public Settings settings;
        public Prefabs prefabs;
        public SoundReferences sounds;
        public SoundsManager soundsManager;
        public LoadingScreen loadingScreen;
        public ErrorPopup errorPopup;
    }
}
