/*
 * Holds the request and row data passed around the recipes popup, together with a HUD button that
 * asks for the popup. The button, its tooltip and the popup-closed subscription are wired in
 * Start. Once the game is ready, the button hides itself during the first tutorial of the biome;
 * otherwise it polls the recipes shortcut every update. Requests go out on
 * GameBlackboardService.RecipesPopupRequested, and isShown blocks repeat requests until
 * RecipesPopupClosed resets it.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.MVC;
using Rendania.Services;
using Rendania.View.HUD;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.Recipes
{
    /// <summary>
    /// Asks for the recipes popup. good stays null when no particular good is given.
    /// </summary>
    public struct RecipesPopupRequest
    {
        public GoodModel good;
        public bool playShowAnim;

        public RecipesPopupRequest(bool playShowAnim)
        {
            good = null;
            this.playShowAnim = playShowAnim;
        }

        public RecipesPopupRequest(GoodModel good, bool playShowAnim)
        {
            this.good = good;
            this.playShowAnim = playShowAnim;
        }
    }

    /// <summary>
    /// One recipe row. It holds either a placed workshop with its recipe state, or only a workshop
    /// model, in which case state and workshop are null.
    /// </summary>
    public struct RecipeData
    {
        public Workshop workshop;
        public WorkshopModel workshopModel;
        public WorkshopRecipeModel model;
        public WorkshopRecipeState state;

        public RecipeData(Workshop workshop, WorkshopRecipeModel model, WorkshopRecipeState state)
        {
            this.workshop = workshop;
            this.model = model;
            this.state = state;
            // workshopModel is read from the workshop, so this constructor needs a non-null
            // workshop.
            workshopModel = workshop.model;
        }

        public RecipeData(WorkshopModel workshopModel, WorkshopRecipeModel model)
        {
            this.workshopModel = workshopModel;
            this.model = model;
            state = null;
            workshop = null;
        }
    }

    public class RecipesPopupButton : GameMB
    {
        [SerializeField] Button button;
        [SerializeField] SimpleTooltipRemoteTrigger tooltipTrigger;
        [SerializeField] bool playShowAnim = true;

        /// <summary>
        /// Set from the moment a request is sent until the popup reports that it closed, and blocks
        /// a second request in between.
        /// </summary>
        bool isShown;

        void Start()
        {
            StartButton();
            StartTooltip();
            PrepareForEvents();
            CallWhenGameReady(SetUp);
        }

        void SetUp()
        {
            // During that tutorial the button is hidden and no update is registered, so the
            // keyboard shortcut does nothing either.
            if (MB.TutorialService.IsFirstTutorial(Biome))
            {
                SetActive(false);
                return;
            }

            SetUpUpdate(SelfUpdate);
        }

        void PrepareForEvents()
        {
            GameBlackboardService.RecipesPopupClosed
                .Subscribe(u => { isShown = false; })
                .AddTo(this);
        }

        void StartButton() { button.onClick.AddListener(ShowPopup); }

        void StartTooltip() { tooltipTrigger.SetUp(GetTooltipDesc); }

        void ShowPopup()
        {
            if (isShown)
            {
                return;
            }

            isShown = true;
            GameBlackboardService.RecipesPopupRequested.OnNext(new RecipesPopupRequest(playShowAnim));
        }

        void SelfUpdate()
        {
            // The shortcut is polled only when playShowAnim is set. Button clicks still work
            // regardless of it.
            if (playShowAnim && MB.InputService.WasTriggered(MB.InputConfig.RecipesPopup))
            {
                ShowPopup();
            }
        }

        string GetTooltipDesc()
        {
            // The tooltip text is the action name followed by the shortcut's display string from
            // the input service.
            return GetText("MenuUI_KeyBindings_Action_RecipesPopup") + MB.InputService.GetOptionalControlDisplayString(MB.InputConfig.RecipesPopup);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(tooltipTrigger, out tooltipTrigger);
        }
    }
}
