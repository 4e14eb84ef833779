/*
 * Base asset for recipes, holding a grade and tags; subclasses say which good they produce.
 */
using System.Collections.Generic;
using Rendania.Model;

namespace Rendania.Buildings
{
    public abstract class RecipeModel : SO
    {
        public RecipeGradeModel grade;
        public ModelTag[] tags;


        public abstract string GetProducedGood();

        /// <summary>
        /// Built lazily on the first ContainsTag call from the tags array; later changes to tags
        /// are not picked up by the set.
        /// </summary>
        HashSet<ModelTag> tagsLookup;
        public bool ContainsTag(ModelTag tag)
        {
            if (tagsLookup == null)
                tagsLookup = new HashSet<ModelTag>(tags);

            return tagsLookup.Contains(tag);
        }

        /// <summary>
        /// Setting this renames the asset via Rename.
        /// </summary>
        string NewName { get => Name; set => Rename(value); }


        public virtual string GetGradeDescription()
        {
            // The grade's description text stands for the whole recipe unless a subclass overrides
            // it.
            return grade.description.Text;
        }
    }
}
