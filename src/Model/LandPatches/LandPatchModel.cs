/*
 * Stores a grid of FieldType values as a flat array that Unity can serialize. It converts to and
 * from a two-dimensional array, with x as the outer loop and y as the inner loop.
 */
using UnityEngine;
using Rendania.Model.LandPatches;

namespace Rendania.Model.LandPatches
{
    [CreateAssetMenu(menuName = "Rendania/Editor/Patch Model")]
    public class LandPatchModel : SO
    {
        public Vector2Int size;
        public FieldType[] fieldsData;

        /// <summary>
        /// Cell [i, j] reads flat index i * size.y + j; for size (2, 3), cell [1, 0] is index 3.
        /// fieldsData must hold at least size.x * size.y entries.
        /// </summary>
        public FieldType[,] GetFieldsData()
        {
            var result = new FieldType[size.x, size.y];

            var i = 0;
            var k = 0;
            for (; i < size.x; i++)
            {
                for (var j = 0; j < size.y; j++)
                {
                    result[i, j] = fieldsData[k++];
                }
            }

            return result;
        }

        /// <summary>
        /// The new array is sized from toSave, but the copy loops over size, so toSave's dimensions
        /// must equal size.
        /// </summary>
        public void SetFieldsData(FieldType[,] toSave)
        {
            fieldsData = new FieldType[toSave.GetLength(0) * toSave.GetLength(1)];

            var i = 0;
            var k = 0;
            for (; i < size.x; i++)
            {
                for (var j = 0; j < size.y; j++)
                {
                    fieldsData[k++] = toSave[i, j];
                }
            }
        }

        private void ResetAll()
        {
            size = Vector2Int.zero;
            fieldsData = new FieldType[0];
            SetAsDirty();
        }
    }
}
