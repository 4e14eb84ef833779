/*
 * Holds the field a modifier is being picked for, plus the completion source the picking popup
 * resolves with the chosen modifier or null.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;
using Rendania.Model;

namespace Rendania.WorldMap.UI.ModifierPick
{
    public class ModifierPickRequest
    {
        public readonly Vector3Int field;
        public readonly UniTaskCompletionSource<ModifierModel> task = new UniTaskCompletionSource<ModifierModel>();

        public ModifierPickRequest(Vector3Int field)
        {
            this.field = field;
        }
    }
}
