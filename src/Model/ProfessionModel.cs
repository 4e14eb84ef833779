/*
 * ScriptableObject asset for a profession: capacity, display and plural names, logic object and
 * tags. It can answer tag membership checks and delete itself.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Profession")]
    public class ProfessionModel : SO
    {
        public int MaxCapacity = 2;
        public LocaText displayName;
        public LocaText pluralName;
        public ProfessionLogic Logic;
        public ModelTag[] tags;
        
        string NewName
        {
            get => Name;
            set => Rename(value);
        }

        /// <summary>
        /// A plain membership check on the tags array.
        /// </summary>
        public bool HasTag(ModelTag tag) => tags.Contains(tag);

        void Delete() => DeleteSO();
    }
}
