// The start (host/): the tooltip views that a scene's TooltipsRegister registers for the slots that ask the tooltips
// service for them. Each gets, for every serialized field that its Show/SetUp reads, an object of its own under it, as
// the settlement's event views do (host/SettlementEvents.cs): named after the field, or at the path after a colon.
// Their settings override holds the inspector's defaults (animated, the delays of Settings' tooltipsConfig).
using System;
using System.Collections.Generic;
using Rendania.View;
using Rendania.View.HUD;
using UnityEngine;

namespace Rendania.Host
{
    public static partial class Program
    {
        static readonly Dictionary<Type, string> TooltipFields = new()
        {
            // the shared views: the settlement's and the world map's slots ask for them
            [typeof(ModelTooltip)] = "nameText:Name descText:Desc labelText:Label footnoteParent:Footnote footnoteText:Footnote/Text labelBG descResizer:Desc icon:IconParent/Icon",
            [typeof(TextSizer)] = "text:.",
            [typeof(EffectTooltip)] = "nameText:Name descText:Desc labelText:Label footnoteParent:Footnote footnoteText:Footnote/Text frame:IconParent/BG icon:IconParent/Icon storageParent:StorageCounter storageCoutner:StorageCounter/Counter",
            [typeof(GoodTooltip)] = "nameText:Name descText:Desc labelText:Label storageParent:StorageCounter storageCoutner:StorageCounter/Counter footnoteParent:Footnote footnoteText:Footnote/Text icon:IconParent/Icon",
            [typeof(SimpleTooltip)] = "bothContent header:BothContent/Header desc:BothContent/Desc footnote:Footnote/Text descOnlyContent descOnly:DescOnlyContent/Desc",
            [typeof(GoodsListTooltip)] = "resizer:Slots slots:Slots/GoodSlot",
        };

        // ---- the tooltips that both the settlement's HUD and the world map register ----
        static void SharedTooltips(GameObject register)
        {
            foreach (var type in new[] { typeof(ModelTooltip), typeof(EffectTooltip), typeof(GoodTooltip), typeof(SimpleTooltip), typeof(GoodsListTooltip) })
                TooltipView(register, type);
        }

        // a tooltip under the register, hidden until a slot shows it
        static Component TooltipView(GameObject register, Type type)
        {
            var tooltip = (Component)EventView(register, type.Name, type);
            (tooltip.GetComponent<TooltipSettingsOverride>() ?? tooltip.gameObject.AddComponent<TooltipSettingsOverride>()).settings = new TooltipSettings();
            tooltip.gameObject.SetActive(false);
            return tooltip;
        }
    }
}
