/*
 * Data asset for one kind of spring: the water it provides, its footprint, localized texts, label
 * and prefabs. Its icon and water type name are read from the referenced WaterModel.
 */
using Service.Debug;
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Spring")]
    public class SpringModel : SO, IPreviewableModel, IModel
    {
        public bool isActive = true;
        public WaterModel water;
        public Vector2Int size;

        [Header("Presentation")]
        public LocaText displayName;
        public LocaText description;
        public LabelModel label;
        public MapObjects.Spring[] prefabs;

        public string WaterType => water.Name;
        public Sprite Icon => water.Icon;
        public int Order => 0;
        public SpringModel Value => this;
        /// <summary>
        /// IModel's IsActive is answered by the isActive field.
        /// </summary>
        bool IModel.IsActive => isActive;

        string NewName
        {
            get => Name;
            set => Rename(value);
        }
    }
}
