/*
 * A serializable record pairing a grid position with a field type, held in public fields for Unity
 * serialization.
 */
using System;
using UnityEngine;

namespace Rendania.Model
{
    [Serializable]
    public class FieldState
    {
        public Vector2Int position;
        public FieldType type;

        public FieldState(Vector2Int position, FieldType type)
        {
            this.position = position;
            this.type = type;
        }
    }
}
