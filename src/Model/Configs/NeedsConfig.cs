/*
 * Asset with a matrix of need families, each pairing one reference need with an array of further
 * needs.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Needs")]
    public class NeedsConfig : SO
    {
        public NeedFamily[] needsMatrix;
    }


    [System.Serializable]
    public class NeedFamily
    {
        public NeedModel referenceNeed;
        [AllowedNull]
        public NeedModel[] needs;
    }

}
