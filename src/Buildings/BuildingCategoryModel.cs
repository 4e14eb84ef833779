/*
 * Unity asset, created from the asset menu, that holds a building category's order, HUD flags,
 * icon, color and short name, and exposes the icon and active flag through explicit interface
 * members.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Rendania/Building Category")]
    public class BuildingCategoryModel : LabelModel, IPreviewableModel, IModel
    {
        public int order;
        public bool isActive = true;
        public bool isOnHUD = true;
        public bool isDebugOnHUD = true;
        public Sprite icon;
        public Color color;
        public LocaText shortName;

        Sprite IPreviewableModel.Icon => icon;
        bool IModel.IsActive => isActive;
    }
}
