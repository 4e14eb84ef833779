// The start (host/): the objects of scene 1 that fight the blight: the blight post's panel (its fighters' slots, fuel,
// ingredients and recipes), the director of the fighters in a storm, and the HUD's corruption forecast, whose button
// opens the blight post's category.
using Rendania.Buildings.UI;
using Rendania.Controller.Buildings;
using Rendania.View.HUD.Rainpunk;
using UnityEngine;

namespace Rendania.Host
{
    public static partial class Program
    {
        static void Blight(GameObject hud)
        {
            Pop<BlightPostPanel>(hud, (panel, content) => Tabs(panel, content, "effectsTab"));
            Child(hud, "BlightFightersDirector").AddComponent<BlightFightersDirector>();
            var forecast = Ui<BlightHUD>(hud, "BlightHUD");
            Set(forecast, "corruptionButton", Ui<UnityEngine.UI.Button>(forecast.gameObject, "CorruptionButton"));
            Set(forecast, "corruptionText", Text(forecast.gameObject, "Counter"));
        }
    }
}
