/*
 * Asset holding a home decoration's localized name and description.
 */
using UnityEngine;
using Rendania.Model;

namespace Rendania.WorldMap
{
    [CreateAssetMenu(menuName = "Rendania/Capital/Home Decoration")]
    public class CapitalHomeDecorationModel : SO
    {
        public LocaText displayName;
        public LocaText description;
    }
}
