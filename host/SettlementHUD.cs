// The start (host/): scene 1's HUD views for time, the settlement's information and the building panels of workers
// and production.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rendania.Buildings.UI;
using Rendania.Model.Sound;
using Rendania.View.HUD;
using Rendania.View.HUD.Goals;
using Rendania.View.HUD.Monitors;
using Rendania.View.Popups.Recipes;
using Rendania.View.Trends;
using Rendania.View.UI.Wiki;
using Rendania.WorldMap.UI.CustomGames;
using Rendania.WorldMap.UI.Goals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Rendania.Host
{
    public static partial class Program
    {
        static void SettlementHUD(GameObject hud)
        {
            Object.FindObjectOfType<Rendania.Controller.GameControllerReferences>(true).prefabs = Resources.Load<Rendania.Model.GamePrefabs>("SettlementWork/GamePrefabs");
            for (var i = 0; i < Rendania.Services.TimeScaleService.Speeds.Length; i++)
            {
                var slot = Ui<TimeScaleSlot>(hud, "TimeScaleSlot" + i);
                Set(slot, "timeScale", Rendania.Services.TimeScaleService.Speeds[i]);
                Fill(slot);
            }

            var goods = Ui<GoodsHUD>(hud, "GoodsHUD");
            var tracked = Ui<TrackedGoodsHUDSlot>(goods.gameObject, "TrackedGoodsHUDSlot");
            Set(tracked, "trendMarker", Fill(Ui<TrackedGoodsTrendMarker>(tracked.gameObject, "TrendMarker")));
            Fill(tracked);
            Set(goods, "trackedSlot", tracked);
            Set(goods, "categoriesSlots", new List<GoodsCategoryHUDSlot> { tracked, Fill(Ui<GoodsCategoryHUDSlot>(goods.gameObject, "GoodsCategoryHUDSlot")) });
            // the picked category's goods: their slots under the grid that the HUD shows and hides
            var grid = Fill(Ui<Rendania.View.GridLayout>(goods.gameObject, "GoodsSlots"));
            Set(goods, "goodsParent", grid.gameObject);
            Set(goods, "goodsLayout", grid);
            var goodSlot = Fill(Ui<GoodsHUDSlot>(grid.gameObject, "GoodsHUDSlot"));
            Set(goodSlot, "trigger", goodSlot.gameObject.AddComponent<Rendania.View.UI.TooltipTrigger>()); // the pointer over the slot
            goodSlot.gameObject.SetActive(false);
            Set(goods, "goodsSlots", new List<GoodsHUDSlot> { goodSlot });
            grid.gameObject.SetActive(false);
            Fill(goods);
            var races = Fill(Ui<RacesHUD>(hud, "RacesHUD"));
            // a race slot's tooltip, hidden until the pointer is over the slot
            foreach (var tooltip in races.GetComponentsInChildren<RaceSlotTooltip>(true)) tooltip.gameObject.SetActive(false);
            // the race panel holds a slot for each need a race has (two)
            foreach (var panel in races.GetComponentsInChildren<RacePanel>(true))
            {
                var first = panel.GetComponentInChildren<RaceNeedSlot>(true);
                Set(panel, "needsSlots", new[] { first, Fill(Ui<RaceNeedSlot>(first.transform.parent.gameObject, "RaceNeedSlot"), null, typeof(RacesHUD), typeof(RacesHUDSlot), typeof(RacePanel)) });
            }
            Fill(Ui<RecipesPopupButton>(hud, "RecipesPopupButton"));
            Pop<RecipesPopup>(hud);
            Fill(Ui<TrendsPopupButton>(hud, "TrendsPopupButton"));
            Pop<TrendsPopup>(hud);
            Fill(Ui<MonitorsHUD>(hud, "MonitorsHUD"));
            Fill(Ui<GoalsHUD>(hud, "GoalsHUD"));
            Pop<GoalsPopup>(hud);
            Wiki(hud);

            Fill(Ui<ConsumptionPopupButton>(hud, "ConsumptionPopupButton"));
            Pop<Rendania.View.Popups.Consumption.ConsumptionPopup>(hud);
            Pop<HearthPanel>(hud, (panel, content) =>
            {
                var hub = Ui<HearthHubPanel>(content, "HubPanel");
                Set(panel, "hubPanel", hub);
                Set(panel, "hubPanelActivation", hub.gameObject.AddComponent<Rendania.View.ActivationLock>());
                Fill(hub);
                var blight = Fill(Ui<HearthBlightPanel>(content, "HearthBlightPanel"));
                Set(panel, "hearthBlightPanel", blight);
                Set(Tabs(panel, content, "effectsTab", "blightTab")[2], "toEnable", new[] { blight.gameObject.AddComponent<Rendania.View.ActivationLock>() });
            });
            Pop<WorkshopPanel>(hud, (panel, content) => Tabs(panel, content, "effectsTab", "rainpunkTab"));
            Pop<CampPanel>(hud, (panel, content) => Tabs(panel, content, "effectsTab"));
            // the storage's goods as a list or a grid, each under the parent that the panel shows for it
            Pop<StoragePanel>(hud, (panel, content) =>
            {
                foreach (var (field, parent, slot) in new[] { ("storageSlots", "listSlotsParent", typeof(StorageGoodSlot)), ("gridStorageSlots", "gridSlotsParent", typeof(SimpleStorageGoodSlot)) })
                {
                    var under = Ui<RectTransform>(content, char.ToUpper(parent[0]) + parent.Substring(1)).gameObject;
                    Set(panel, parent, under);
                    Set(panel, field, new List<BaseStorageGoodSlot> { Fill((BaseStorageGoodSlot)Ui(under, slot.Name, slot)) });
                }
            });
        }

        // a building panel's tabs, the main one first, each in the panel's field of its name
        static BuildingPanelTab[] Tabs(BuildingPanel panel, GameObject content, params string[] names)
        {
            var tabs = Ui<BuildingTabsPanel>(content, "TabsPanel");
            Set(panel, "tabsPanel", tabs);
            var all = names.Prepend("mainTab").Select(n => Fill(Ui<BuildingPanelTab>(tabs.gameObject, char.ToUpper(n[0]) + n.Substring(1)))).ToArray();
            for (var i = 0; i < names.Length; i++) Set(panel, names[i], all[i + 1]);
            Set(tabs, "tabs", all);
            return all;
        }

        // the rest of a view's serialized fields, as a scene holds them: a list or array gets one template element (hidden
        // but for the kinds whose SetUp doesn't show them), an engine or game component a child named after the field (in a
        // holder of its own, that the code may hide), filled the same way; a serializable class a new instance; assets
        // stay empty but sounds, a prefab the view copies, a race panel and the races menu are hidden; a view's
        // activation lock is on the view. Panels with an Instance, popups, the view's own kind and optional parts stay
        // empty.
        static readonly System.Type[] Shown = { typeof(WikiCategoryButton), typeof(Rendania.View.Popups.Consumption.NeedGlobalConsumptionSlot), typeof(BuildingProductionSlot), typeof(RaceNeedSlot), typeof(Rendania.Buildings.UI.Rainpunk.EnginePanel) };

        static readonly string[] Optional = { "upgradesPanel" };
        static readonly System.Type[] Hidden = { typeof(RacePanel), typeof(RacesMenu) };

        static T Fill<T>(T view, GameObject under = null, params System.Type[] owners) where T : Component
        {
            var chain = owners.Append(view.GetType()).ToArray();
            under ??= view.gameObject;
            for (var t = view.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || Optional.Contains(f.Name) || f.GetValue(view) is object v && !(v is System.Collections.IList { Count: 0 })) continue;
                    var type = f.FieldType;
                    var element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
                    if (element != null)
                    {
                        var list = (System.Collections.IList)(type.IsArray ? System.Array.CreateInstance(element, 1) : System.Activator.CreateInstance(type));
                        var item = Part(under, element.Name, element, chain);
                        if (item == null) list = type.IsArray ? System.Array.CreateInstance(element, 0) : list;
                        else if (type.IsArray) list[0] = item; else list.Add(item);
                        if (item is Component c) c.gameObject.SetActive(Shown.Any(k => k.IsAssignableFrom(element)));
                        f.SetValue(view, list);
                    }
                    else if (type == typeof(Rendania.View.ActivationLock))
                        f.SetValue(view, view.GetComponent<Rendania.View.ActivationLock>() ?? view.gameObject.AddComponent<Rendania.View.ActivationLock>());
                    else if (type == typeof(SoundRef)) f.SetValue(view, Resources.Load<SoundRef>("SettlementWork/Click"));
                    else if (type == typeof(string)) f.SetValue(view, "");
                    else if (!typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(System.SerializableAttribute), false) && !type.IsAbstract && type.GetConstructor(System.Type.EmptyTypes) != null)
                        f.SetValue(view, System.Activator.CreateInstance(type));
                    else if (Part(under, char.ToUpper(f.Name[0]) + f.Name.Substring(1), type, chain) is Object part)
                    {
                        f.SetValue(view, part);
                        if ((f.Name.EndsWith("Prefab") || Hidden.Contains(type)) && part is Component hidden) hidden.gameObject.SetActive(false);
                    }
                }
            return view;
        }

        static object Part(GameObject parent, string name, System.Type type, System.Type[] chain)
        {
            if (type == typeof(GameObject)) return Ui<RectTransform>(parent, name).gameObject;
            if (type == typeof(TMP_Text)) type = typeof(TextMeshProUGUI);
            if (type == typeof(Graphic) || type == typeof(MaskableGraphic)) type = typeof(Image);
            if (type == typeof(LayoutGroup) || type == typeof(HorizontalOrVerticalLayoutGroup)) type = typeof(VerticalLayoutGroup);
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || chain.Contains(type)
                || typeof(Rendania.View.Popups.Popup).IsAssignableFrom(type) || type.GetField("Instance", BindingFlags.Static | BindingFlags.Public) != null) return null;
            if (typeof(Transform).IsAssignableFrom(type)) return Ui<RectTransform>(Ui<RectTransform>(parent, name + "Holder").gameObject, name);
            var part = name == "Button" && typeof(Selectable).IsAssignableFrom(type) && parent.GetComponent<Selectable>() == null
                ? parent.AddComponent(type) : Ui(Ui<RectTransform>(parent, name + "Holder").gameObject, name, type);
            if (part is Selectable selectable) selectable.targetGraphic = part.gameObject.AddComponent<Image>();
            if (part is TMP_InputField input) input.textComponent = Text(input.gameObject, "Text");
            return type.Assembly == typeof(GoodsHUD).Assembly ? Fill(part, null, chain) : part;
        }

        // a popup or building panel named after its class, its parts in its Content, which stays hidden until it shows
        static T Pop<T>(GameObject hud, System.Action<T, GameObject> parts = null) where T : Component
        {
            var view = Backdrop(Ui<T>(hud, typeof(T).Name));
            var content = Ui<RectTransform>(view.gameObject, "Content");
            var isObject = typeof(T).IsSubclassOf(typeof(Rendania.Buildings.UI.PreviewPanel));
            Set(view, "content", isObject ? content.gameObject : content);
            if (isObject) Set(view, "rect", view.GetComponent<RectTransform>());
            parts?.Invoke(view, content.gameObject);
            Fill(view, content.gameObject);
            content.gameObject.SetActive(false);
            return view;
        }
    }
}
