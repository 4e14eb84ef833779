using System;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania
{
    public static class ButtonExtensions
    {
        /// <summary>
        /// Calls the action on every click; listeners added before it stay.
        /// </summary>
        public static void AddCallback(this Button button, Action action)
        {
            button.onClick.AddListener(() => action());
        }

        /// <summary>
        /// A button that can't be pressed shows disabledMaterial; enabledMaterial (null gives the
        /// default look) returns when it can be pressed again.
        /// </summary>
        public static void SetInteractable(
            this Button button, bool interactable, Material disabledMaterial, Material enabledMaterial = null
        )
        {
            button.interactable = interactable;
            button.image.material = interactable ? enabledMaterial : disabledMaterial;
        }
    }
}
