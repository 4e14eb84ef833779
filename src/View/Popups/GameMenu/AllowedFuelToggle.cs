/*
 * Shows one good as a labelled toggle whose state follows whether the good's name is in the client
 * preference set FuelAllowedByDefault. SetUp stores the good, fills the label and the toggle, then
 * activates the object. Each user input flips the good's membership in that set.
 */
using Rendania.Model;
using Rendania.MVC;
using TMPro;
using UnityEngine;

namespace Rendania.View.Popups.GameMenu
{
    public class AllowedFuelToggle : MB
    {
        
        [SerializeField] ToggleButton toggle;
        [SerializeField] TMP_Text label;
        
        GoodModel good;
        
        /// <summary>
        /// Must run before any toggle input, because IsAllowed and OnUserInput both read the stored
        /// good.
        /// </summary>
        public void SetUp(GoodModel good)
        {
            this.good = good;
            
            SetUpLabel();
            SetUpToggle();
            SetActive(true);
        }

        void SetUpToggle()
        {
            toggle.SetUp(IsAllowed(), OnUserInput);
        }
        
        void SetUpLabel()
        {
            label.text = GetText("MenuUI_Options_Game_AllowFuelByDefault_Header", good.displayName);
        }

        /// <summary>
        /// The new state is worked out from the set's current contents: a name already present is
        /// removed, and an absent one is added.
        /// </summary>
        void OnUserInput(bool isOn)
        {
            if (IsAllowed())
            {
                MB.ClientPrefsService.FuelAllowedByDefault.Remove(good.Name);
            }
            else
            {
                MB.ClientPrefsService.FuelAllowedByDefault.Add(good.Name);
            }
        }

        bool IsAllowed()
        {
            return MB.ClientPrefsService.FuelAllowedByDefault.Contains(good.Name);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(toggle, out toggle, "Toggle");
            this.EnsureComponent(label, out label, "Label");
        }
    }
}
