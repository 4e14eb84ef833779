// The start (host/): the objects of scene 1 that construction uses: the buildings panel with its category slots and
// the list of a category's buildings (a tooltip), the construction texts, the road and field planners, the removal button.
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings.UI;
using Rendania.Controller;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.HUD.Construction;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Rendania.Host
{
    public static partial class Program
    {
        static void BuildConstruction(GameObject hud)
        {
            var go = Ui<RectTransform>(hud, "BuildingsPanel").gameObject;
            var panel = go.AddComponent<BuildingsPanel>();

            var texts = Ui<ConstructionTexts>(go, "ConstructionTexts");
            var content = Ui<RectTransform>(texts.gameObject, "Content");
            Set(texts, "content", content.transform);
            Set(texts, "upperText", Text(content.gameObject, "UpperText"));
            Set(texts, "lowerText", Text(content.gameObject, "LowerText"));
            content.gameObject.SetActive(false);
            Set(panel, "texts", texts);

            var categories = Ui<HorizontalLayout>(go, "Categories");
            Set(categories, "parent", categories.GetComponent<RectTransform>());
            Set(panel, "categoriesLayout", categories);
            var category = Ui<BuildingCategorySlot>(categories.gameObject, "BuildingCategorySlot");
            Set(category, "button", category.gameObject.AddComponent<Button>());
            Set(category, "icon", category.gameObject.AddComponent<Image>());
            var highlight = Ui<Image>(category.gameObject, "Highlight");
            highlight.gameObject.SetActive(false);
            Set(category, "highlight", highlight);
            Set(category, "tooltipTrigger", category.gameObject.AddComponent<SimpleTooltipRemoteTrigger>());
            Set(panel, "categories", new List<BuildingCategorySlot> { category });

            var planners = Inactive("ConstructionPlanners");
            var tilePlan = Resources.Load<TilePlan>("Buildings/TilePlan");
            var roads = Child(planners, "RoadPlanner").AddComponent<RoadPlanner>();
            Set(roads, "planPrefab", tilePlan);
            Set(roads, "roadsParent", roads.transform);
            Set(roads, "seeker", roads.gameObject.AddComponent<Pathfinding.Seeker>());
            Set(panel, "roadPlanner", roads);
            var fields = Child(planners, "FieldsPlanner").AddComponent<FieldsPlanner>();
            Set(fields, "planPrefab", tilePlan);
            var frame = Child(fields.gameObject, "Content");
            Set(fields, "content", frame);
            Set(fields, "selectionFrame", Child(frame, "SelectionFrame").AddComponent<SpriteRenderer>());
            frame.SetActive(false);
            Set(panel, "fieldsPlanner", fields);
            planners.SetActive(true);

            // the tooltips that the HUD registers: the list of the buildings of the category picked
            var tooltips = Ui<TooltipsRegister>(hud, "Tooltips").gameObject;
            SharedTooltips(tooltips);
            var list = Ui<BuildingsSmallListTooltip>(tooltips, "BuildingsSmallListTooltip");
            var grid = Ui<GridLayout>(list.gameObject, "Content");
            Set(list, "layout", grid);
            var slot = Ui<BuildingSlot>(grid.gameObject, "BuildingSlot");
            Set(slot, "button", slot.gameObject.AddComponent<MultiButton>());
            Set(slot, "icon", slot.gameObject.AddComponent<Image>());
            Set(slot, "nameText", Text(slot.gameObject, "Text"));
            Set(slot, "frame", Ui<Image>(slot.gameObject, "Frame"));
            Set(slot, "highlight", Ui<Image>(slot.gameObject, "Highlight"));
            Set(list, "slots", new List<BuildingSlot> { slot });
            list.gameObject.SetActive(false);

            MenuButton<DestroyBuildingButton>(hud);

            // the woodcutters' tree marking: a slot that marks the trees under the brush, one that unmarks them
            var harvest = Ui<HarvestPanel>(hud, "HarvestPanel");
            Set(harvest, "slots", new[] { HarvestSlot(harvest.gameObject, "MarkTreesSlot", false), HarvestSlot(harvest.gameObject, "UnmarkTreesSlot", true) });
            var brush = Inactive("HarvestAreaSelector");
            var selector = brush.AddComponent<Rendania.MapTools.HarvestAreaSelector>();
            var area = Child(brush, "Content");
            var selection = Child(area, "Selection");
            Set(selector, "content", area);
            Set(selector, "toMove", selection.transform);
            Set(selector, "toScale", Child(selection, "Circle").transform);
            brush.SetActive(true);

            // the panels that a click on a finished building of the other kinds opens (their workers, as the camp's)
            Pop<FarmPanel>(hud, (p, c) =>
            {
                Tabs(p, c, "effectsTab");
                Set(p, "fieldModel", Resources.Load<Rendania.Buildings.FarmfieldModel>("Buildings/Farmfield"));
            });
            Pop<GathererHutPanel>(hud, (p, c) => Tabs(p, c, "effectsTab"));
            Pop<MinePanel>(hud, (p, c) => Tabs(p, c, "effectsTab", "upgradesTab"));
            Pop<ExtractorPanel>(hud, (p, c) => Tabs(p, c, "effectsTab"));
            Pop<RainCatcherPanel>(hud, (p, c) => Tabs(p, c, "effectsTab"));
            Pop<InstitutionPanel>(hud, (p, c) => Tabs(p, c, "effectsTab"));
            Pop<HousePanel>(hud, (p, c) => Tabs(p, c, "upgradesTab"));
            Pop<SimplePanel>(hud);

            // the controllers of the buildings on the map: houses in the hearths' range, the hearths' hub tiers
            var controllers = Inactive("BuildingsControllers");
            controllers.AddComponent<Rendania.Controller.Buildings.HubsController>();
            controllers.SetActive(true);
        }

        static HarvestSlot HarvestSlot(GameObject panel, string name, bool isCancel)
        {
            var slot = Ui<HarvestSlot>(panel, name);
            Set(slot, "button", slot.gameObject.AddComponent<Button>());
            var highlight = Child(slot.gameObject, "Highlight");
            highlight.SetActive(false);
            Set(slot, "highlight", highlight);
            Set(slot, "tooltipTrigger", slot.gameObject.AddComponent<SimpleTooltipRemoteTrigger>());
            Set(slot, "model", Resources.Load<Rendania.Model.NaturalResourceModel>("Trees/Tree"));
            Set(slot, "isCancel", isCancel);
            return slot;
        }

        // the active object that a click names: "<name>", the first of that name that no shown popup's backdrop covers
        // (else the first); "<name> <n>", the n-th of that name
        // (slots cloned from one template share its name); "<name> <x> <y>", the one of that name that stands on the
        // map's field x, y (the map's fields are all "Field(Clone)"), aimed at the middle of that field
        static GameObject Target(string name, out Vector3? aim)
        {
            aim = null;
            var all = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).ToList();
            var shown = new List<RaycastResult>();
            EventSystem.current?.RaycastAll(new PointerEventData(EventSystem.current), shown);
            // one drawn before a shown backdrop lies under it, where the pointer can't reach: one that it can comes first
            var target = all.Where(g => g.name == name).OrderBy(g => shown.Any(r => all.IndexOf(r.gameObject) > all.IndexOf(g))).FirstOrDefault();
            var words = name.Split(' ');
            if (target != null || words.Length < 2 || !int.TryParse(words[^1], out var last)) return target;
            if (words.Length > 2 && int.TryParse(words[^2], out var x))
            {
                var named = string.Join(' ', words[..^2]);
                aim = new Vector3(x + 0.5f, 0, last + 0.5f);
                return all.FirstOrDefault(g => g.name == named && Mathf.FloorToInt(g.transform.position.x) == x && Mathf.FloorToInt(g.transform.position.z) == last);
            }
            return all.Where(g => g.name == string.Join(' ', words[..^1])).Skip(last - 1).FirstOrDefault();
        }
    }
}
