/*
 * Shows one workplace of a production building and handles assigning workers to it. The slot
 * displays one of three states: automaton, assigned villager, or empty slot with a greyscale race
 * icon and plus sign. A left click assigns the race picked in the global blackboard, or opens the
 * radial race menu when no race is picked. A right click unassigns, and holding the "more"
 * modifier applies either action to all of the building's workplaces. activeAnimEffects is shared
 * state: it lists the animator flags for tag and perk effects, drives the hover tooltip and is
 * rebuilt on each SetUp and unassignment.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Services;
using Rendania.Services.UI;
using Rendania.View;
using Rendania.View.HUD;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.Buildings.UI {

public class BuildingWorkerSlot : GameMB, IPointerEnterHandler, IPointerExitHandler, ISlot {

    [SerializeField] RectTransform rect;
    [SerializeField] MultiButton button;
    [SerializeField] GameObject plusIcon;
    [SerializeField] Animator animator;
    [SerializeField] TooltipSettingsOverride tooltipSettings;
    [SerializeField] Image raceIcon;

    ProductionBuilding building;
    WorkplaceModel workplace;
    Villager villager;
    RacesMenu menu;

    /// <summary>
    /// A null value means no race is picked, which makes a left click open the radial menu instead
    /// of assigning directly.
    /// </summary>
    RaceModel PickedRace => GameBlackboardService.PickedRace.Value;

    /// <summary>
    /// Holds the names of the animator bools currently set to true. ResetCurrentAnims uses it to
    /// switch exactly those off, and ShowTooltip uses its count to decide whether there is anything
    /// to show.
    /// </summary>
    readonly List<string> activeAnimEffects = new();


    void Start() {
        SetUpButton();
    }


    void SetUpButton() {
        button.AddListener(OnClick);
        button.AddRightListener(OnRightClick);
    }


    /// <summary>
    /// The owning panel calls this on each refresh with the workplace and its current villager, or
    /// null. Update is called directly so the icon changes right away.
    /// </summary>
    public void SetUp(ProductionBuilding building,
                      WorkplaceModel workplace,
                      Villager villager,
                      RacesMenu menu) {
        this.building = building;
        this.workplace = workplace;
        this.villager = villager;
        this.menu = menu;

        Update();
        UpdateTagEffect();
        SetActive(true);
    }


    /// <summary>
    /// The states are checked in this priority: automaton first, then an empty slot, then an
    /// assigned villager.
    /// </summary>
    void Update() {
        if (HasAutomaton()) {
            SetUpAsAutomaton();
            return;
        }
        if (villager == null) {
            SetUpAsSlot();
            return;
        }
        SetUpVillager();
    }


    void SetUpAsAutomaton() {
        raceIcon.sprite = Prefabs.automatonRoundIcon;
        raceIcon.material = null;
        plusIcon.SetActive(false);
    }


    void SetUpVillager() {
        raceIcon.sprite = villager.raceModel.roundIcon;
        raceIcon.material = null;
        plusIcon.SetActive(false);
    }


    void SetUpAsSlot() {
        if (DebugModes.Assertions) {
            // The check runs only when debug assertions are on. An empty allowedRaces list would
            // leave no race to assign here.
            Assert.IsTrue(workplace.allowedRaces.Length != 0, $"This building has workplace with no races allowed!");
        }
        raceIcon.sprite = RacesService.GetIconFor(workplace);
        raceIcon.material = Prefabs.UIGreyscaleMaterial;
        plusIcon.SetActive(true);
    }


    public void Hide() {
        SetActive(false);
    }


    /// <summary>
    /// Clicks on a reserved workplace are ignored. Automated workplaces cannot be changed and only
    /// give a failure click sound.
    /// </summary>
    void OnClick() {
        if (IsProcessing()) {
            return;
        }
        if (HasAutomaton()) {
            PlayFailedClickSound();
            return;
        }
        if (PickedRace == null) {
            ShowRadialMenu();
            return;
        }

        OnRacePicked(PickedRace);
    }


    void ShowRadialMenu() {
        menu.SetUp(building, workplace.allowedRaces, Position, OnRacePicked, GetRemovalCallback());
    }


    /// <summary>
    /// Without a villager there is nothing to remove, so the menu receives no removal callback.
    /// </summary>
    System.Action GetRemovalCallback() {
        if (villager == null) {
            return null;
        }
        return OnRemovalButtonClicked;
    }


    void OnRemovalButtonClicked() {
        if (villager == null) {
            return;
        }
        Unassign();
    }


    void OnRightClick() {
        if (IsProcessing()) {
            return;
        }
        if (HasAutomaton()) {
            PlayFailedClickSound();
            return;
        }
        if (villager == null) {
            PlayFailureSound();
            return;
        }

        Unassign();
    }


    /// <summary>
    /// Picking the race the current villager already has does nothing. Any other race first
    /// releases the current villager and only then tries to assign. If the assignment then fails,
    /// the slot stays empty.
    /// </summary>
    void OnRacePicked(RaceModel race) {
        if (race == null) {
            return;
        }
        if (villager != null && villager.raceModel == race) {
            return;
        }

        if (villager != null) {
            UnassaignVillager(villager, building);
        }

        TryAssign(race);
    }


    void Unassign() {
        // With the "more" modifier held, every living worker of the building is released, not just
        // this slot's villager.
        if (InputService.IsTriggering(InputConfig.InputModifierMore)) {
            UnassaignAll(building);
            return;
        }

        UnassaignVillager(villager, building);
    }


    void UnassaignVillager(Villager villager, ProductionBuilding building, bool playSound = true) {
        LogInfo($"Unassign {villager} from {building.Name}");

        VillagersService.ReleaseFromProfession(villager);
        UpdateTagEffect();

        if (playSound) {
            PlaySuccessSound();
        }
    }


    /// <summary>
    /// Dead or empty worker ids are skipped. The success sound plays only for the first worker
    /// actually released, because ++counter == 1 is true once. For example, releasing 3 living
    /// workers plays one sound.
    /// </summary>
    void UnassaignAll(ProductionBuilding building) {
        var counter = 0;

        for (var i = 0; i < building.Workers.Length; ++i) {
            if (!VillagersService.IsAlive(building.Workers[i])) {
                continue;
            }

            UnassaignVillager(
                VillagersService.GetVillager(building.Workers[i]),
                building,
                ++counter == 1
            );
        }
    }


    /// <summary>
    /// The checks run in order: a race is given, the race is allowed at this workplace, and a
    /// villager of that race is free. Each failure logs or plays a sound and assigns nothing.
    /// </summary>
    void TryAssign(RaceModel race) {
        if (race == null) {
            ShowNoRacePicked();
            return;
        }
        if (!CanWork(race)) {
            ShowVillagerCantWorkHere(race);
            return;
        }
        if (!AnyVillagerAvailableFrom(race)) {
            ShowNotEnoughVillagers(race);
            return;
        }

        Assign(race);
    }


    void Assign(RaceModel race) {
        if (InputService.IsTriggering(InputConfig.InputModifierMore)) {
            // The fill runs as a fire-and-forget UniTask, so the click returns at once while the
            // assignments play out over time.
            AssaignAllEmptyWith(race, building, workplace).Forget();
            return;
        }

        AssaignRace(race, building, workplace);
    }


    /// <summary>
    /// A villager of the race in the default profession is taken and given the building's
    /// profession at this workplace's index.
    /// </summary>
    void AssaignRace(RaceModel race, ProductionBuilding building, WorkplaceModel workplace) {
        VillagersService.SetProfession(
            VillagersService.GetDefaultProfessionVillager(race.Name, building),
            building.Profession,
            building,
            building.GetIndexOf(workplace)
        );
    }


    /// <summary>
    /// The scan starts at the clicked workplace and wraps around with modulo. For example, with 4
    /// workers and an offset of 2 it visits indices 2, 3, 0, 1. Free villagers are checked again at
    /// each index, so filling stops once the race runs out. Each assignment waits 0.25 s, and the
    /// wait is cancelled when this object is destroyed.
    /// </summary>
    async UniTask AssaignAllEmptyWith(RaceModel race, ProductionBuilding building, WorkplaceModel startFrom) {
        var offset = Array.IndexOf(building.Workplaces, startFrom);
        for (var i = 0; i < building.Workers.Length; i++) {
            var index = (i + offset) % building.Workers.Length;

            if (IsWorkplaceEmpty(building, index) && AnyVillagerAvailableFrom(race)) {
                AssaignRace(race, building, building.Workplaces[index]);
                await Tasks.DelaySec(.25f, GetDestroyToken());
            }
        }
    }


    bool IsWorkplaceEmpty(ProductionBuilding building, int index) {
        return building.IsWorkplaceFree(index);
    }


    bool AnyVillagerAvailableFrom(RaceModel race) {
        return VillagersService.GetDefaultProfessionAmount(race.Name) > 0;
    }


    bool CanWork(RaceModel race) {
        return workplace.allowedRaces.Contains(race);
    }


    void ShowNoRacePicked() {
    }


    void ShowVillagerCantWorkHere(RaceModel race) {
        LogInfo($"Can't {race.Name} to {building.Name} - it can't work here");
        PlayFailureSound();
    }


    void ShowNotEnoughVillagers(RaceModel race) {
        LogInfo($"Can't {race.Name} to {building.Name} - not enough free workers");
        PlayFailureSound();
    }


    void PlaySuccessSound() {
        SoundsManager.PlayButtonSound();
    }


    void PlayFailureSound() {
        SoundsManager.PlayFailedSound();
    }


    void UpdateTagEffect() {
        ResetCurrentAnims();
        ShowAnims();
    }


    void ResetCurrentAnims() {
        foreach (var active in activeAnimEffects) {
            animator.SetBool(active, false);
        }
        activeAnimEffects.Clear();
    }


    /// <summary>
    /// The list is rebuilt from two sources: building tags for which the villager's race has
    /// characteristics, and workplace perks of this building that name a slot animation. An empty
    /// slot gets no effects.
    /// </summary>
    void ShowAnims() {
        if (villager == null) {
            return;
        }

        foreach (var buildingTag in building.Tags) {
            if (villager.raceModel.HasCharacteristicsFor(buildingTag)) {
                activeAnimEffects.Add(buildingTag.workerSlotAnim);
            }
        }

        foreach (var perk in WorkplacesService.GetPerksFor(building.Name)) {
            var model = Settings.GetVillagerPerk(perk);
            if (model.workerSlotAnim.IsNotNone()) {
                activeAnimEffects.Add(model.workerSlotAnim);
            }
        }

        foreach (var active in activeAnimEffects) {
            animator.SetBool(active, true);
        }
    }


    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) {
        ShowTooltip();
    }


    void IPointerExitHandler.OnPointerExit(PointerEventData eventData) {
        HideTooltip();
    }


    /// <summary>
    /// Nothing is shown when no effects are active. This also covers empty slots, so
    /// GetEffectsTexts always has a villager to read.
    /// </summary>
    void ShowTooltip() {
        if (activeAnimEffects.Count == 0) {
            return;
        }
        GetTooltip()?.Show(rect, GetEffectsTexts(), tooltipSettings.settings);
    }


    void HideTooltip() {
        GetTooltip()?.Hide(rect);
    }


    SegmentsTooltip GetTooltip() {
        return TooltipsService.Get<SegmentsTooltip>();
    }


    /// <summary>
    /// Each pair is a display name and a description. Characteristics count when their tag is among
    /// the building's tags, and every perk of the building's workplaces is added.
    /// </summary>
    List<KeyValuePair<string, string>> GetEffectsTexts() {
        var result = new List<KeyValuePair<string, string>>();

        foreach (var model in villager.raceModel.characteristics) {
            if (building.Tags.Contains(model.tag)) {
                result.Add(GetCharacteristicTexts(model, building));
            }
        }

        foreach (var perk in WorkplacesService.GetPerksFor(building.Name)) {
            var model = Settings.GetVillagerPerk(perk);
            result.Add(new(model.displayName.Text, model.Description));
        }

        return result;
    }


    /// <summary>
    /// The first source present is used: a global effect, then a building perk, which is described
    /// for this building, and otherwise the plain effect.
    /// </summary>
    KeyValuePair<string, string> GetCharacteristicTexts(RaceCharacteristicModel model, Building building) {
        if (model.globalEffect != null) {
            return new(model.globalEffect.DisplayName, model.globalEffect.Description);
        }
        if (model.buildingPerk != null) {
            return new(model.buildingPerk.DisplayName, model.buildingPerk.GetDescription(building));
        }

        return new(model.effect.displayName.Text, model.effect.Description);
    }


    /// <summary>
    /// Hiding here keeps a tooltip from staying on screen when the slot is turned off while
    /// hovered.
    /// </summary>
    void OnDisable() {
        HideTooltip();
    }


    /// <summary>
    /// A reserved workplace is treated as busy, so clicks on it are ignored until the reservation
    /// ends.
    /// </summary>
    bool IsProcessing() {
        return building.IsWorkplaceReserved(GetWorkplaceIndex());
    }


    int GetWorkplaceIndex() {
        return building.GetIndexOf(workplace);
    }


    bool HasAutomaton() {
        return building.IsWorkplaceAutomated(GetWorkplaceIndex());
    }


    protected virtual void EditorSetUp() {
        this.EnsureComponent(rect, out rect);
        this.EnsureComponent(button, out button);
        this.EnsureComponent(animator, out animator);
        this.EnsureComponent(tooltipSettings, out tooltipSettings);

        this.EnsureComponent(raceIcon, out raceIcon, "WorkerIcon");
        EnsureComponent(plusIcon, out plusIcon, "PlusIcon");
    }

}

}
