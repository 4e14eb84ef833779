/*
 * Asks the GDK helper to unlock the achievement with id "1", then writes a pending message to
 * output.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockAchievementSampleLogic : MonoBehaviour 
{
    public Text output; 

    public void UnlockAchievement()
    {
        Microsoft.Xbox.Gdk.Helpers.UnlockAchievement("1");
        output.text = "Unlocking achievement...";
    }
}
