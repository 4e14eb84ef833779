/*
 * Fits a grid of HUD buttons to the screen and rebuilds the grid whenever a button is shown or
 * hidden. Start must run first: it records each button's active state and sets the width and slot
 * count once. Update then compares the current states against that record every frame.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using DG.Tweening;

namespace Rendania.View.HUD
{
    public class ControlHUD : GameMB
    {
        [Header("Settings")] [SerializeField] int maxRegularSlots = 7;
        [SerializeField] int maxNarrowSlots = 6;
        [SerializeField] float regularWidth = 375f;
        [SerializeField] float narrowWidth = 375f;
    
        [SerializeField] List<SimpleLayoutsElement> buttons;

        [SerializeField] GridLayout layout;

        /// <summary>
        /// Holds one entry per listed button, filled in Start. Update looks up each button here.
        /// </summary>
        Dictionary<SimpleLayoutsElement, bool> cache;
    
        void Start()
        {
            CacheButtons();
            AdjustToScreen();
        }

        void CacheButtons()
        {
            cache = buttons.ToDictionary(b => b, b => b.ActiveSelf);
        }

        void Update()
        {
            var changed = false;
            foreach (var b in buttons)
            {
                if (b.ActiveSelf != cache[b])
                {
                    cache[b] = b.ActiveSelf;
                    changed = true;
                }
            }

            // Sorting the bools in descending order puts active buttons first and keeps list order
            // within each group.
            if (changed)
                layout.Rebuild(buttons.OrderByDescending(b => b.ActiveSelf));
            
        }

        void AdjustToScreen()
        {
            RectTransform.SetWidth(IsNarrowScreen() ? narrowWidth : regularWidth);
            layout.SetAmount(IsNarrowScreen() ? maxNarrowSlots : maxRegularSlots);
        }

        /// <summary>
        /// A 1920×1080 screen gives about 1.78 and counts as regular. A 1280×1024 screen gives 1.25
        /// and counts as narrow.
        /// </summary>
        bool IsNarrowScreen() => ((float) Screen.width / Screen.height) < 1.6842105f;

        void EditorSetUp()
        {
            this.EnsureArray(buttons, out buttons);
        }
    }
}
