/*
 * Shows one chat user's name over a glade or a relic. Show moves the plate to the target's
 * position, lifts the text by that target's offset, sets the name and activates the plate.
 * ForestFactionController reuses these plates by index and hides the unused ones.
 */
using System.Linq;
using Rendania.Buildings;
using Rendania.Model;
using TMPro;
using UnityEngine;

namespace Rendania.Controller.Twitch
{
    public class ForestFactionNamePlate : GameMB
    {
        [Header("Settings")]
        [SerializeField] Vector3 gladePosOffset = new Vector3(0, 2.2f, 1.1f);
        [SerializeField] Vector3 relicPosOffset = new Vector3(0, 2.2f, 1.1f);

        void EditorSetUp()
        {
            this.EnsureComponent(text, out text, "Text");
        }

        public void Show(string user, Model.State.GladeState glade)
        {
            transform.localPosition = GetPositionForGlade(glade);
            text.transform.localPosition = gladePosOffset;
            text.text = user;
            SetActive(true);
        }

        public void Show(string user, Relic relic)
        {
            transform.localPosition = GetPositionForRelic(relic);
            text.transform.localPosition = relicPosOffset;
            text.text = user;
            SetActive(true);
        }

        Vector3 GetPositionForRelic(Relic relic)
        {
            return relic.Center;
        }

        Vector3 GetPositionForGlade(Model.State.GladeState glade)
        {
            // The glade's centre is the mean of its field coordinates, with field x as x and field
            // y as z at height 0; fields (0,0) and (2,4) give (1, 0, 2).
            return new Vector3(
                (float)glade.fields.Average(f => f.x),
                0,
                (float)glade.fields.Average(f => f.y)
            );
        }

        [SerializeField] TMP_Text text;
    }
}
