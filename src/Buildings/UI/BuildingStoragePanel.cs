/*
 * Shows a building's stored goods, fill level, unload limit and a delivery request button. SetUp
 * binds a BuildingStorage, refreshes once and releases the activation lock. Unity's per-frame
 * Update then rebuilds the slots, the progress bar, the limit slider and the button from the
 * storage. The two UI controls feed back into the storage: the button requests an unload and the
 * slider sets the limit. A flag keeps programmatic slider updates from being written back.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI {

public class BuildingStoragePanel : GameMB {

    [SerializeField] ActivationLock activation;

    [SerializeField] TMP_Text progressText;
    [SerializeField] TMP_Text deliveryButtonText;
    [SerializeField] Button deliveryButton;
    [SerializeField] Slider progressBar;
    [SerializeField] Slider limitSlider;
    [SerializeField] List<GoodSlot> slots;

    LockedGoodsCollection Collection => storage.Goods;

    BuildingStorage storage;
    /// <summary>
    /// This flag is true only while UpdateLimitSlider assigns the slider. During that time
    /// OnLimitChanged ignores the change events that Unity raises for the assignment.
    /// </summary>
    bool isUpdatingSlider;


    void Start() {
        StartButton();
    }


    void StartButton() {
        // AddTo(this) ties both UniRx subscriptions to this component's lifetime, so they are
        // disposed along with it.
        deliveryButton.onClick.AsObservable().Subscribe(_ => RequestUnload())
            .AddTo(this);

        limitSlider.OnValueChangedAsObservable().Subscribe(OnLimitChanged)
            .AddTo(this);
    }


    public void SetUp(BuildingStorage storage) {
        this.storage = storage;
        Update();
        SetActivation();
    }


    void SetActivation() {
        activation.Release(this);
    }


    void Update() {
        UpdateSlots();
        UpdateProgressBar();
        UpdateLimitSlider();
        UpdateDeliveryButton();
    }


    /// <summary>
    /// Goods whose full amount is 0 or less get no slot. The slot index advances only for shown
    /// goods. For example, with amounts {wood 4, stone 0, clay 2}, slots 0 and 1 show wood and
    /// clay, and HideRest starts at index 2.
    /// </summary>
    void UpdateSlots() {
        var slot = 0;

        foreach (var good in Collection.goods) {
            if (Collection.GetFullAmount(good.Key) <= 0) { continue; }
            GetOrCreate(slots, slot++)
                .SetUp(new Good(good.Key, Collection.GetFullAmount(good.Key)));
        }

        HideRest(slots, slot);
    }


    void UpdateProgressBar() {
        var amount = Collection.FullSum();
        progressBar.maxValue = storage.Capacity;
        progressBar.value = amount;
        // The bar is scaled to the capacity, but the text compares the stored amount with the
        // unload limit. For example, it reads "30/50" for a capacity of 100 and a limit of 50.
        progressText.text = $"{amount}/{storage.GetUnloadLimit()}";
    }


    void UpdateLimitSlider() {
        isUpdatingSlider = true;
        limitSlider.maxValue = storage.Capacity;
        limitSlider.value = storage.GetUnloadLimit();
        isUpdatingSlider = false;
    }


    void UpdateDeliveryButton() {
        deliveryButton.interactable = storage.CanUnloadBeRequested();
        deliveryButtonText.text = GetText(GetButtonTextKey());
    }


    string GetButtonTextKey() {
        // The checks run in order: an empty collection wins over an unload that cannot be
        // requested, and only when both pass does the button offer delivery. Emptiness is tested
        // with Sum, while the bar uses FullSum.
        if (Collection.Sum() == 0) {
            return "GameUI_BuildingPanel_Storage_Empty";
        }
        if (!storage.CanUnloadBeRequested()) {
            return "GameUI_BuildingPanel_Storage_InProcess";
        }
        return "GameUI_BuildingPanel_Storage_Deliver";
    }


    void RequestUnload() {
        storage.UnloadRequested();
    }


    void OnLimitChanged(float input) {
        if (isUpdatingSlider) { return; }
        // The slider value is rounded and floored at 1, so the limit is never zero. For example,
        // 7.6 gives 8 and 0.3 gives 1.
        storage.SetLimit(Mathf.Max(1, Mathf.RoundToInt(input)));
    }


    protected virtual void EditorSetUp() {
        this.EnsureComponent(progressBar, out progressBar, "StorageFillBar");
        this.EnsureComponent(limitSlider, out limitSlider, "StorageLimitSlider");

        this.EnsureComponent(progressText, out progressText, "StorageFillBar/ProgressText");

        this.EnsureComponent(deliveryButton, out deliveryButton, "DeliveryButton");
        this.EnsureComponent(deliveryButtonText, out deliveryButtonText, "DeliveryButton/Label");

        this.EnsureComponent(activation, out activation);
        this.EnsureArray(slots, out slots);
    }
}

}
