// The start (host/): the world map's views for its events, seals, capital and home (scene 3), and the capital refund's
// notice (scene 0).
using System.Collections.Generic;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.World.HUD;
using Rendania.WorldMap.Controllers;
using Rendania.WorldMap.UI.WorldEvents;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

namespace Rendania.Host
{
    public static partial class Program
    {
        // ---- scene 3: the controllers that put events and seals on the map, the pointer that clicks fields, and popups ----
        static void WorldViews(GameObject map, GameObject hud)
        {
            Child(map, "WorldEvents").AddComponent<WorldEventsController>();
            Child(map, "WorldSeals").AddComponent<WorldSealsController>();
            if (Object.FindObjectOfType<WorldMapPointer>(true) == null)
                Set(Child(map, "WorldMapPointer").AddComponent<WorldMapPointer>(), "content", Child(map, "PointerContent"));

            var eventPopup = Popup<WorldEventPopup>(hud, out var content);
            Set(eventPopup, "icon", Child(content, "Icon").AddComponent<Image>());
            Set(eventPopup, "hideButton", UIButton(content, "HideButton"));
            Set(eventPopup, "nameText", Text(content, "Name"));
            Set(eventPopup, "description", Text(content, "Description"));
            var decision = Child(content, "Decision").AddComponent<WorldEventDecisionButton>();
            Set(decision, "button", UIButton(decision.gameObject, null));
            Set(decision, "text", Text(decision.gameObject, "Text"));
            Set(decision, "trigger", Child(decision.gameObject, "Tooltip").AddComponent<SimpleTooltipRemoteTrigger>());
            Set(eventPopup, "buttons", new List<WorldEventDecisionButton> { decision });

            var rewardsPopup = Popup<WorldEventRewardsPopup>(hud, out content);
            Set(rewardsPopup, "hideButton", UIButton(content, "CancelButton"));
            Set(rewardsPopup, "header", Text(content, "Header"));
            Set(rewardsPopup, "desc", Text(content, "Desc"));
            var effect = Child(content, "Effect").AddComponent<CycleEffectSlot>();
            Set(effect, "icon", Child(effect.gameObject, "Icon").AddComponent<Image>());
            var plate = Child(effect.gameObject, "Amount").AddComponent<TextPlate>();
            Set(plate, "textMesh", Text(plate.gameObject, "Text"));
            Set(plate, "toResize", plate.gameObject.AddComponent<RectTransform>());
            Set(effect, "amountText", plate);
            Set(rewardsPopup, "cycleEffectsSlots", new List<CycleEffectSlot> { effect });
        }

        // a popup named after its class, shown over its hidden "Content"
        static T Popup<T>(GameObject parent, out GameObject content) where T : Component
        {
            var go = Child(parent, typeof(T).Name);
            content = Child(go, "Content");
            var popup = go.AddComponent<T>();
            Set(popup, "content", content.AddComponent<RectTransform>());
            content.SetActive(false);
            return popup;
        }

        static Button UIButton(GameObject parent, string name)
        {
            var go = name == null ? parent : Child(parent, name);
            if (go.GetComponent<RectTransform>() == null) go.AddComponent<RectTransform>();
            return go.AddComponent<Button>();
        }

        static TMP_Text Text(GameObject parent, string name) => Child(parent, name).AddComponent<TextMeshProUGUI>();
    }
}
