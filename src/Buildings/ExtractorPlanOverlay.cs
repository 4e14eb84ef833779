/*
 * Highlights, during extractor placement, every tile covered by a spring that is available and has
 * no extractor yet. As the cursor moves off a tile, that tile is restored to the spring highlight
 * or unmarked. On hide, the spring highlight is cleared through the springs service's unhighlight
 * event.
 */
using System.Collections.Generic;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.View;
using UnityEngine;

namespace Rendania.Buildings
{
    public class ExtractorPlanOverlay : BuildingPlanOverlay
    {
        [SerializeField] private Color initialColor = new Color(1, .75f, 0, 1);

        private List<Field> fieldsWithSprings = new List<Field>();
        private Extractor extractor;

        /// <summary>
        /// PrepareFields must run before HighlightInitialFields, because the highlight pass reads
        /// the spring tile list that it fills.
        /// </summary>
        public void Show(Extractor extractor)
        {
            this.extractor = extractor;
            SetUp(extractor);
            PrepareFields();
            HighlightInitialFields();
            HighlightOre();
        }

        /// <summary>
        /// Each qualifying spring adds Size.x by Size.y tiles, offset from its origin field. For
        /// example, a 2x2 spring at (4,6) adds (4,6), (4,7), (5,6) and (5,7).
        /// </summary>
        private void PrepareFields()
        {
            fieldsWithSprings.Clear();
            foreach (Spring spring in GameMB.SpringsService.Springs.Values)
            {
                if (!spring.State.isAvailable || spring.HasExtractor())
                {
                    continue;
                }
                
                for (int x = 0; x < spring.Size.x; x++)
                {
                    for (int y = 0; y < spring.Size.y; y++)
                    {
                        fieldsWithSprings.Add(GetField(spring.Field.x + x, spring.Field.y + y));
                    }
                }
            }
        }
        
        private void HighlightInitialFields()
        {
            // Every map field is visited, so marks left from an earlier overlay are cleared as
            // well.
            foreach (Field field in GameMB.MapService.Fields.objects)
            {
                if (IsEmptySpring(field))
                {
                    field.Mark(initialColor);
                }
                else
                {
                    field.UnMark();
                }
            }
        }

        /// <summary>
        /// Called for the tile the cursor highlighted on the previous frame. Spring tiles get their
        /// placement color back instead of being left unmarked.
        /// </summary>
        protected override void HideLastFrameTile(int x, int y)
        {
            if (!IsEmptySpring(x, y))
            {
                GetField(x, y).UnMark();
            }
            else
            {
                RestoreInitialHighlight(x, y);
            }
        }

        private void RestoreInitialHighlight(int x, int y)
        {
            GetField(x, y).Mark(initialColor);
        }

        private bool IsEmptySpring(int x, int y)
        {
            return IsEmptySpring(GetField(x, y));
        }
        
        private bool IsEmptySpring(Field field)
        {
            return fieldsWithSprings.Contains(field);
        }
        
        protected override void OnHide()
        {
            UnhiglightOre();
        }        
        
        private void HighlightOre()
        {
            GameMB.SpringsService.OnHighlightRequested.OnNext(extractor);
        }
        
        private void UnhiglightOre()
        {
            GameMB.SpringsService.OnUnhiglightRequested.OnNext(extractor);
        }
    }
}
