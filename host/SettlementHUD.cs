// The start (host/): scene 1's HUD views for time, the settlement's information and the building panels of workers
// and production.
using System.Collections.Generic;
using Rendania.Model.Sound;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Host
{
    public static partial class Program
    {
        static void SettlementHUD(GameObject hud)
        {
            var click = Resources.Load<SoundRef>("SettlementHUD/Click");
            for (var i = 0; i < Rendania.Services.TimeScaleService.Speeds.Length; i++)
            {
                var slot = Ui<TimeScaleSlot>(hud, "TimeScaleSlot" + i);
                Set(slot, "button", slot.gameObject.AddComponent<Button>());
                Set(slot, "counter", Text(slot.gameObject, "Desc"));
                Set(slot, "timeScale", Rendania.Services.TimeScaleService.Speeds[i]);
                Set(slot, "sound", click);
                Set(slot, "highlight", Highlight(slot.gameObject));
            }
        }

        static UIHighlight Highlight(GameObject parent)
        {
            var highlight = Ui<UIHighlight>(parent, "Highlight");
            Set(highlight, "image", highlight.gameObject.AddComponent<Image>());
            return highlight;
        }
    }
}
