/*
 * Sets up fog for every glade once the game is ready, and plays a particle effect when a glade is
 * revealed. Fog objects are taken from the serialized list by index, or added to it, one per
 * glade. Any leftover entries are hidden. The reveal effect is moved to the glade's averaged field
 * and scaled from a table of field-count thresholds.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model.State;
using UniRx;
using UnityEngine;

namespace Rendania.Controller
{
    public class GladesFogController : GameMB
    {
        [SerializeField] private ParticleSystem revealEffect;
        [SerializeField] private FogParticleSize[] sizes;
        [SerializeField] private List<GladeFog> fog;

        void Start()
        {
            // Without a main controller, no fog is set up and no reveal events are subscribed.
            if(MB.Controller == null)
                return;
            
            CallWhenGameReady(SetUp);
        }

        private void SetUp()
        {
            PrepareForReavel();
            SetUpInitialFog();
        }

        private void PrepareForReavel()
        {
            GladesService.OnGladeRevealed
                .Subscribe(OnGladRevealed)
                .AddTo(this);
        }
        
        private void SetUpInitialFog()
        {
            int index = 0;
            foreach (GladeState glade in GladesService.Glades)
            {
                this.GetOrCreate(fog, index++).SetUp(glade);
            }

            this.HideRest(fog, index);
        }

        private void OnGladRevealed(GladeState glade)
        {
            ShowRevealEffect(glade.fields);
        }

        private void ShowRevealEffect(List<Vector2Int> fields)
        {
            Vector2Int center = GetMiddleFor(fields);
            revealEffect.SetActive(true);
            revealEffect.transform.localPosition = center.ToWorld();
            revealEffect.transform.localScale = GetScaleFor(fields.Count);
            // Clearing first restarts the effect from scratch if a previous reveal is still
            // playing.
            revealEffect.Clear();
            revealEffect.Play();
        }

        private Vector3 GetScaleFor(int count)
        {
            // The table is searched from the last entry down, so it must be sorted by ascending
            // minFields. The highest threshold not above the count wins: with thresholds 1, 10 and
            // 30, a glade of 12 fields gets the 10 entry.
            for (int s = sizes.Length - 1; s >= 0; s--)
            {
                if (count >= sizes[s].minFields)
                    return new Vector3(sizes[s].scale, sizes[s].scale, sizes[s].scale);
            }
            
            // A count below every threshold, or an empty table, logs an error and falls back to
            // unit scale.
            Debug.LogError($"Can't find scale for {count} fields");
            return Vector3.one;
        }

        private Vector2Int GetMiddleFor(List<Vector2Int> fields)
        {
            // The averages are cast to int and so truncated: fields at x 1 and 2 average 1.5 and
            // give 1.
            return new Vector2Int(
                (int)fields.Average(f => f.x),
                (int)fields.Average(f => f.y)
                );
        }

        private void EditorSetUp()
        {
            this.EnsureArray(fog, out fog);
        }

        [System.Serializable]
        public class FogParticleSize
        {
            public int minFields;
            public float scale;
        }
    }
}
