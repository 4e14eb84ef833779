/*
 * Shows or hides a capital structure by level: level 0 or below hides it, 1 or more shows it, and
 * an upgrade always shows it.
 */
using UnityEngine;

namespace Rendania.WorldMap
{
    public class CapitalStructureView : WorldMB
    {
        public void ShowLevel(int level)
        {
            SetActive(level > 0);
        }

        public void ShowUpgrade(int newLevel)
        {
            SetActive(true);
        }

        public void Highlight(bool isOn)
        {

        }

        private void EditorSetUp()
        {
        }
    }
}
