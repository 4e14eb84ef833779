/*
 * After MetaServices runs its init callbacks, calls SetActive with whether isIronmanObject matches
 * the current IronmanService mode.
 */
using UnityEngine;

namespace Rendania.View.Utils
{
    public class IronmanObject : MB
    {
        [SerializeField] private bool isIronmanObject;

        private void Start()
        {
            MetaServices.AddInitCallback(Adjust);
        }

        private void Adjust()
        {
            SetActive(isIronmanObject == IronmanService.IsIronmanMode);
        }
    }
}
