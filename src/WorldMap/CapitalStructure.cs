/*
 * World-map capital building that shows its current level once the map is ready. It plays the
 * upgrade view when an unlocked upgrade belongs to its model, and shows a structure tooltip on
 * hover when tooltipEnabled is set. Levels come from CapitalService for the model, and the view
 * only decides what is shown.
 */
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Rendania.WorldMap.UI;

namespace Rendania.WorldMap
{
    public class CapitalStructure :
        WorldMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private bool tooltipEnabled;
        [SerializeField] private CapitalStructureModel model;
        [SerializeField] private CapitalStructureView view;
        [SerializeField] private TooltipSettingsOverride tooltipSettings;

        /// <summary>
        /// OnEnable runs before Start and before the map is ready, so the view is refreshed on
        /// enable only after SetUp has run once.
        /// </summary>
        private bool initialized;

        private void Start()
        {
            CallWhenMapReady(SetUp);
        }

        private void OnEnable()
        {
            if (!initialized)
                return;
            SetUpView();
        }

        private void SetUp()
        {
            SetUpView();
            PrepareForEvents();
            initialized = true;
        }

        private void PrepareForEvents()
        {
            WorldBlackboardService.CapitalUpgradeUnlocked
                .Where(ContainsUpgrade)
                .Subscribe(_ => Upgrade())
                .AddTo(this);
        }
        
        private void SetUpView()
        {
            view.ShowLevel(CapitalService.GetStructureLevel(model));
        }

        public void Upgrade()
        {
            view.ShowUpgrade(CapitalService.GetStructureLevel(model));
        }

        private bool ContainsUpgrade(CapitalUpgradeModel upgrade)
            => model.upgrades.Contains(upgrade);

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            if (!tooltipEnabled)
                return;
            // tooltipSettings may be absent, in which case null settings are passed.
            TooltipsService.Get<CapitalStructureTooltip>().Show(model, transform, tooltipSettings?.settings);
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if (!tooltipEnabled)
                return;
            // Hide receives the same model that Show was given.
            TooltipsService.Get<CapitalStructureTooltip>().Hide(model);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(view, out view);
            this.EnsureComponent(tooltipSettings, out tooltipSettings);
        }
    }
}
