// The start (host/): scene 3's modifiers on the map (the controller that marks a modifier's field, takes a taken field's
// modifier off and answers a modifier spawn request) and the world HUD's views of what the player holds: the meta
// currencies, the seal fragments, the cycle's perks, and the highest seal won in the capital's panel.
using System.Collections.Generic;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.UI;
using Rendania.View.World.HUD;
using Rendania.WorldMap.Controllers;
using Rendania.WorldMap.UI;
using Rendania.WorldMap.UI.Perks;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Host
{
    public static partial class Program
    {
        static void WorldHoldings(GameObject map, GameObject hud)
        {
            // a revealed modifier's marker is its model's prefab, a hidden one this
            var modifiers = Child(map, "WorldModifiers").AddComponent<WorldFieldsModifiersController>();
            Set(modifiers, "hiddenModifierPrefab", Resources.Load<GameObject>("Modifiers/HiddenModifier"));

            // the meta currencies held, a slot each
            var currencies = Ui<WorldCurrenciesBar>(hud, "WorldCurrenciesBar");
            Set(currencies, "slots", new List<MetaCurrencySlot> { CurrencySlot(currencies.gameObject) });
            currencies.transform.Find("Currency").gameObject.SetActive(false);

            // the cycle's seal fragments
            var seals = Ui<SealsHUD>(hud, "SealsHUD");
            var fragments = Ui<SealFragmentsSlot>(Child(Child(seals.gameObject, "Content"), "Slots"), "SealFragmentsSlot");
            Set(fragments, "counter", Text(fragments.gameObject, "Counter"));
            Set(seals, "fragments", fragments);

            // the cycle's perks: a slot a perk (its effect, its stacks), laid out in the grid; the button that expands them
            var perks = Ui<CyclePerksHUD>(hud, "CyclePerksHUD");
            var grid = Ui<Rendania.View.GridLayout>(perks.gameObject, "Slots");
            Set(perks, "layout", grid);
            var slot = Ui<CyclePerkSlot>(grid.gameObject, "CyclePerkSlot");
            var effect = slot.gameObject.AddComponent<CycleEffectSlot>();
            Set(effect, "icon", Ui<Image>(slot.gameObject, "Icon"));
            Set(effect, "amountText", Plate(slot.gameObject, "Counter"));
            // the perk's slot shows the perk's tooltip, not the effect's
            Set(effect, "disableTooltip", true);
            Set(slot, "effectSlot", effect);
            var stacks = Ui<RectTransform>(slot.gameObject, "StacksBadge").gameObject;
            Set(slot, "stacksParent", stacks);
            Set(slot, "stacksText", Text(stacks, "Counter"));
            slot.gameObject.SetActive(false);
            Set(perks, "slots", new List<CyclePerkSlot> { slot });
            var expand = Ui<ExpandButton>(perks.gameObject, "Button");
            Set(expand, "button", expand.gameObject.AddComponent<Button>());
            Set(expand, "icon", Ui<Image>(expand.gameObject, "Icon"));
            Set(perks, "expandButton", expand);

            // the capital's panel: the highest seal won, its bonus years in its tooltip
            var sealPanel = Ui<HighestWonSealHUD>(hud.transform.Find("Capital").gameObject, "SealPanel");
            Set(sealPanel, "icon", Ui<Image>(sealPanel.gameObject, "Icon"));
            Set(sealPanel, "nameText", Text(sealPanel.gameObject, "Name"));
            Set(sealPanel, "trigger", sealPanel.gameObject.AddComponent<SimpleTooltipRemoteTrigger>());
        }
    }
}
