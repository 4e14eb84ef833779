/*
 * Keeps a reusable list of DepositIndicator objects in step with two request sources. The held
 * HighlightResources input shows every available deposit, and DepositsService requests for one
 * gatherer hut show only deposits matching that hut's recipes. requesetedHut and requestedGlobal
 * remember which sources are active, so ending one restores the other. Each pass fills toShowCache
 * and hands it to Highlight.
 */
using System;
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.MapObjects.Controller;
using UnityEngine;
using UnityEngine.InputSystem;
using Cysharp.Threading.Tasks;


using UniRx;
using Sirenix.OdinInspector;
using UnityEngine.Serialization;
using Sirenix.Serialization;
using Rendania;
using Rendania.Buildings.Orders;
using Rendania.Buildings.UI;
using Rendania.Services;
using Rendania.Model;
using static Rendania.MB;
using Rendania.Controller;
using Rendania.Buildings.Terrain;
using Rendania.Model.State;
using Rendania.MapObjects;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.WorldMap.UI;
using Rendania.View.UI;
using Newtonsoft.Json;
using TMPro;
namespace Rendania.MapObjects.UI
{
    public class DepositsIndicatorsController : GameMB
    {
        [SerializeField]
        private List<DepositIndicator> indicators;

        /// <summary>
        /// Hut from the latest service highlight request. It is cleared on any unhighlight request,
        /// whatever hut that request names.
        /// </summary>
        private GathererHut requesetedHut;

        private bool requestedGlobal;

        /// <summary>
        /// Shared scratch list returned by both getters. It is cleared on each call, so a returned
        /// list is only valid until the next getter call.
        /// </summary>
        private readonly List<ResourceDeposit> toShowCache = new List<ResourceDeposit>();

        /// <summary>
        /// Input handlers are attached here and removed in OnDisable, so a disabled controller does
        /// not react to the key.
        /// </summary>
        private void OnEnable()
        {
            InputConfig.HighlightResources.performed += HighlightAllInput;
            InputConfig.HighlightResources.canceled += UnhighlightAllInput;
        }
        private void OnDisable()
        {
            InputConfig.HighlightResources.performed -= HighlightAllInput;
            InputConfig.HighlightResources.canceled -= UnhighlightAllInput;
        }
        private void Start()
        {
            PrepareForEvents();
        }
        private void PrepareForEvents()
        {
            // AddTo(this) ties both subscriptions to this object's lifetime.
            GameMB.DepositsService.OnHighlightRequested.Subscribe(HighlightForHut).AddTo(this);
            GameMB.DepositsService.OnUnhiglightRequested.Subscribe(UnhighlightForHut).AddTo(this);
        }
        private void UnhighlightAllInput(InputAction.CallbackContext context)
        {
            UnhighlightAll();
        }
        private void HighlightAllInput(InputAction.CallbackContext context)
        {
            HighlightAll();
        }
        /// <summary>
        /// Example: the key was held while a hut request was active, so HighlightAll redrew all
        /// deposits with no hut. On release every indicator is hidden, and the hut view is rebuilt
        /// from requesetedHut.
        /// </summary>
        private void UnhighlightAll()
        {
            requestedGlobal = false;
            this.HideRest<DepositIndicator>(indicators, 0);
            if (requesetedHut != null)
            {
                HighlightForHut(requesetedHut);
            }
        }
        private void HighlightAll()
        {
            // A locked input service blocks only the key path. Service requests are not gated.
            if (MB.InputService.IsLocked())
            {
                return;
            }
            requestedGlobal = true;
            Highlight(GetAllDeposits());
        }
        private void UnhighlightForHut(GathererHut hut)
        {
            requesetedHut = null;
            this.HideRest<DepositIndicator>(indicators, 0);
            // If the key is still held, the global view replaces the hut view.
            if (requestedGlobal)
            {
                HighlightAll();
            }
        }
        private void HighlightForHut(GathererHut hut)
        {
            requesetedHut = hut;
            Highlight(GetDepositsFor(hut), hut);
        }
        /// <summary>
        /// Indicators are reused by index; only available deposits take a slot, and every slot from
        /// slotIndex on is hidden. With 5 deposits of which 3 are available, slots 0-2 are set up and
        /// slots 3 and above are hidden.
        /// </summary>
        private void Highlight(List<ResourceDeposit> deposits, GathererHut hut = null)
        {
            int slotIndex = 0;
            foreach (ResourceDeposit item in deposits)
            {
                if (item.State.isAvailable)
                {
                    this.GetOrCreate<DepositIndicator>(indicators, slotIndex++).SetUp(item, hut);
                }
            }
            this.HideRest<DepositIndicator>(indicators, slotIndex);
        }
        private List<ResourceDeposit> GetDepositsFor(GathererHut hut)
        {
            toShowCache.Clear();
            // For each recipe of the hut's model, deposits are looked up by the recipe's reference
            // good name. A deposit is kept only when IsRecipeGoodEnough accepts that recipe, and
            // goods with no entry in AvailableDeposits are skipped.
            foreach (string item in GameMB.RecipesService.GetRecipesFor(hut.model.Name))
            {
                GathererHutRecipeModel gathererHutRecipe = MB.Settings.GetGathererHutRecipe(item);
                if (GameMB.DepositsService.AvailableDeposits.ContainsKey(gathererHutRecipe.refGood.Name))
                {
                    foreach (ResourceDeposit deposit in GameMB.DepositsService.AvailableDeposits[gathererHutRecipe.refGood.Name])
                    {
                        if (deposit.IsRecipeGoodEnough(gathererHutRecipe))
                        {
                            toShowCache.Add(deposit);
                        }
                    }
                }
            }
            return toShowCache;
        }
        private List<ResourceDeposit> GetAllDeposits()
        {
            toShowCache.Clear();
            foreach (ResourceDeposit value in GameMB.DepositsService.Deposits.Values)
            {
                if (value.State.isAvailable)
                {
                    toShowCache.Add(value);
                }
            }
            return toShowCache;
        }
        private void EditorSetUp()
        {
            this.EnsureArray<DepositIndicator>(indicators, out indicators, null, 0);
        }
    }
}
