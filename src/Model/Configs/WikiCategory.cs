/*
 * Wiki category asset with an order value and an active flag, both exposed read-only, plus a
 * localized title and its topics.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Wiki/Category")]
    public class WikiCategory : SO
    {
        [SerializeField] private int order;
        [SerializeField] private bool active = true;

        public int Order => order;
        public bool IsActive => active;
        public LocaText text;
        public WikiTopic[] topics;
    }
}
