/*
 * Building panel for a hearth: Show stores the hearth and configures the building header, fire,
 * fuels, hub, sacrifice effect buttons, blight panel, tabs, storm toggle and effects message. A
 * UniRx subscription to the sacrifice-block flag rebuilds the effect buttons and message whenever
 * the flag changes while a hearth is shown. The hub panel's lock is re-evaluated on every
 * OnUpdate, and tabs are started once in Start, after the base Start.
 */
using System.Collections.Generic;
using Rendania.View;
using Rendania.View.HUD;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public class HearthPanel : BuildingPanel
    {
        public static HearthPanel Instance;

        [SerializeField] TMP_Text noEffectsTexts;
        [SerializeField] ToggleButton stopAfterStormToggle;

        [SerializeField] HearthFuelsPanel fuelsPanel;
        [SerializeField] HearthHubPanel hubPanel;
        [SerializeField] ActivationLock hubPanelActivation;
        [SerializeField] HearthBlightPanel hearthBlightPanel;
        [SerializeField] HearthFirePanel firePanel;

        [SerializeField] BuildingPanelTab effectsTab;
        [SerializeField] BuildingPanelTab blightTab;
        [SerializeField] BuildingTabsPanel tabsPanel;
        [SerializeField] List<HearthEffectButton> effectsButtons;

        Hearth hearth;


        void Awake()
        {
            // This is a static handle to the panel, overwritten by each instance that wakes.
            Instance = this;
        }

        protected override void Start()
        {
            base.Start();
            StartTabs();
            PrepareForEffectsBlock();
        }

        void StartTabs()
        {
            tabsPanel.StartTabs(this);
        }

        private void PrepareForEffectsBlock()
        {
            // Where drops any change that arrives before the first Show, because the handlers read
            // hearth; AddTo ties the subscription's lifetime to this component, so it is disposed
            // when the panel is destroyed.
            GameMB.EffectsService.IsHearthSacrificeBlocked
                .Where(_ => hearth != null)
                .Subscribe(_ => OnHearthSacrificeBlockChanged())
                .AddTo(this);
        }

        public void Show(Hearth hearth)
        {
            // The hearth must be assigned first, because every set-up step below reads it.
            this.hearth = hearth;
            SetUpBuilding(hearth);
            SetUpFirePanel();
            SetUpFuels();
            SetUpHub();
            SetUpEffects();
            SetUpBlight();
            SetUpEffectsTab();
            SetUpStormToggle();
            SetUpBlightTab();
            SetUpEffectsText();
        }

        private void SetUpFirePanel()
        {
            firePanel.SetUp(hearth);
            firePanel.SetActive(true);
        }

        private void SetUpHub()
        {
            hubPanel.SetUp(hearth);
            UpdateHubActivation();
        }

        private void SetUpFuels()
        {
            fuelsPanel.SetUp();
        }
        
        private void OnHearthSacrificeBlockChanged()
        {
            SetUpEffects();
            SetUpEffectsText();
        }

        private void SetUpEffects()
        {
            var index = 0;
            
            foreach (var recipe in hearth.model.sacrificeRecipes)
            {
                // While sacrifice is blocked no button is filled, so index stays 0 and the whole
                // list goes to HideRest, and the message below explains the block.
                if (AreEffectsBlocked())
                    continue;
                var slot = GetOrCreate(effectsButtons, index++);
                slot.SetUp(hearth, recipe);
            }

            HideRest(effectsButtons, index);
        }

        private void SetUpEffectsText()
        {
            // A hearth with no recipes takes precedence over the blocked message; the blocked
            // message lists the effects recorded as block owners in state.
            if (HasNoRecipes())
            {
                noEffectsTexts.SetActive(true);
                noEffectsTexts.text = GetText("GameUI_HearthPanel_NoEffectsHeader");
            }
            else if (AreEffectsBlocked())
            {
                noEffectsTexts.SetActive(true);
                noEffectsTexts.text = GetText(
                    "GameUI_HearthPanel_EffectsBlockedHeader", 
                    GetBlockingEffectsList()
                );
            }
            else
            {
                noEffectsTexts.SetActive(false);
            }
        }

        private bool HasNoRecipes() => hearth.model.sacrificeRecipes.Length == 0;
        private bool AreEffectsBlocked() => GameMB.EffectsService.IsHearthSacrificeBlocked.Value;

        private void SetUpBlight()
        {
            // The blight panel is set up only for the main hearth while blight is active, and the
            // blight tab uses the same test to switch.
            if (IsBlightActive())
                hearthBlightPanel.SetUp(hearth);
        }

        bool IsBlightActive()
        {
            return hearth.IsMainHearth() && GameMB.ConditionsService.IsBlightActive();
        }

        private void SetUpEffectsTab()
        {
            tabsPanel.SwitchTab(effectsTab, ShouldEnableEffectsPanel());
        }

        private void SetUpStormToggle()
        {
            stopAfterStormToggle.SetUp(
                hearth.state.stopSacrificeAfterStorm,
                OnStormToggleClicked);
            // The toggle writes straight into hearth state, and it is hidden when the hearth has
            // no sacrifice recipes.
            stopAfterStormToggle.SetParentActive(!HasNoRecipes());
        }

        private void OnStormToggleClicked(bool value)
        {
            hearth.state.stopSacrificeAfterStorm = value;
        }

        private void SetUpBlightTab()
        {
            tabsPanel.SwitchTab(blightTab, IsBlightActive());
        }

        protected override void OnUpdate()
        {
            UpdateHubActivation();
        }
        
        private void UpdateHubActivation()
        {
            // This runs on each OnUpdate so the lock follows hearth.state.finished; the flag
            // passed is true while the hearth is not finished.
            hubPanelActivation.SwitchLock(this, !hearth.state.finished);
        }

        private string GetBlockingEffectsList()
        {
            return GameMB.EffectsService.GetEffectsDisplayList(
                GameMB.StateService.Effects.hearthSacrificeBlockOwners
            );
        }
        
        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            EnsureComponent(stopAfterStormToggle, out stopAfterStormToggle, "Content/Effects/StormStop/Toggle");
            EnsureComponent(noEffectsTexts, out noEffectsTexts, "Content/Effects/NoEffectsText");
            EnsureComponent(fuelsPanel, out fuelsPanel, "Content/FuelsPanel");
            EnsureComponent(hubPanel, out hubPanel, "Content/HubPanel");
            EnsureComponent(hubPanelActivation, out hubPanelActivation, "Content/HubPanel");
            EnsureComponent(hearthBlightPanel, out hearthBlightPanel, "Content/HearthBlightPanel");
            EnsureComponent(firePanel, out firePanel, "Content/FirePanel");
            EnsureComponent(tabsPanel, out tabsPanel, "Content/TabsPanel");
            EnsureComponent(effectsTab, out effectsTab, "Content/TabsPanel/Effects");
            EnsureComponent(blightTab, out blightTab, "Content/TabsPanel/Blight");
            EnsureArray(effectsButtons, out effectsButtons);
        }
    }
}
