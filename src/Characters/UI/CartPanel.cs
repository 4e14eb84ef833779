/*
 * Preview panel for a selected cart. Show binds a cart and fills its name, description and icon
 * once; Update then refreshes the state text, the workplace button and the carried-good slot each
 * frame while the panel is active. The two buttons request focus on the cart's transform or on its
 * workplace building. Hide releases the transform focus and unbinds the cart.
 */
using Rendania.Buildings.UI;
using Rendania.Characters.Carts;
using Rendania.Services;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Characters.UI
{
public class CartPanel : PreviewPanel
{
    /// <summary>
    /// Assigned in Start, so it stays null until this panel's Start has run.
    /// </summary>
    public static CartPanel Instance;

    [SerializeField]
    TMP_Text stateText;
    [SerializeField]
    UnityEngine.UI.Image icon;
    [SerializeField]
    TMP_Text nameText;
    [SerializeField]
    TMP_Text descText;
    [SerializeField]
    Button targetUnitButton;
    [SerializeField]
    Button targetWorkplaceButton;
    [SerializeField]
    GoodSlot goodSlot;

    Cart cart;

    protected override void Start()
    {
        base.Start();

        Instance = this;
        
        SetUpButtons();
    }

    private void SetUpButtons()
    {
        targetUnitButton.onClick.AddListener(FocusActor);
        targetWorkplaceButton.onClick.AddListener(FocusWorkplace);
    }

    private void FocusActor() => 
        GameBlackboardService.OnFocusTransformRequested.OnNext(cart.transform);

    private void FocusWorkplace() => 
        GameInputService.Focus(BuildingsService.GetBuilding(cart.state.workId), true);

    public void Show(Cart cart)
    {
        // Selecting the cart already shown is ignored, so SetUp and ShowPicked run once per
        // selection.
        if (cart == this.cart)
            return;

        SetUp();
        SetCurrent(cart);
        SetUpMainPanel();

        // Called directly so the panel is filled in the same frame rather than on the next Update.
        Update();
    }

    private void SetCurrent(Cart cart)
    {
        this.cart = cart;
        cart.ShowPicked();
    }

    private void SetUpMainPanel()
    {
        nameText.text = cart.model.displayName.Text;
        descText.text = cart.model.description.Text;
        icon.sprite = cart.model.icon;
    }

    private void Update()
    {
        if (!IsActive())
            return;

        UpdateButtons();
        UpdateGoodSlot();
        UpdateStateText();

        // Checked after the refresh, so a cancel input or a missing cart closes the panel.
        if (MB.InputService.WasCanceled() || cart == null)
            Hide();
    }

    private void UpdateButtons()
    {
        // The workplace button is enabled only when workId is above 0.
        targetWorkplaceButton.interactable = cart.state.workId > 0;
    }

    private void UpdateGoodSlot()
    {
        // An empty cart hides the slot; otherwise SetUp fills it with the carried good.
        if (cart.state.carriedGood.IsNone())
        {
            goodSlot.SetActive(false);
            return;
        }

        goodSlot.SetUp(cart.state.carriedGood);
    }

    private void UpdateStateText() => stateText.text = GetStateText();

    private string GetStateText() => cart.role.GetStateDescription();

    public override void Hide()
    {
        base.Hide();

        // Focus is released before the field is cleared, so the transform released is the one that
        // was focused.
        if (cart != null)
            GameBlackboardService.OnFocusTransformReleased.OnNext(cart.transform);
        cart = null;
    }
    
    /// <summary>
    /// Binds each serialized field to a child at the given hierarchy path.
    /// </summary>
    protected override void EditorSetUp()
    {
        base.EditorSetUp();
        
        this.EnsureComponent(icon, out icon, "Content/MainPanel/RaceIconParent/Mask/Icon");
        this.EnsureComponent(nameText, out nameText, "Content/MainPanel/Name");
        this.EnsureComponent(stateText, out stateText, "Content/MainPanel/State");
        this.EnsureComponent(descText, out descText, "Content/MainPanel/Desc");
        this.EnsureComponent(targetUnitButton, out targetUnitButton, "Content/TargetUnitButton");
        this.EnsureComponent(goodSlot, out goodSlot, "Content/CarriedGood/GoodSlot");
        this.EnsureComponent(targetWorkplaceButton, out targetWorkplaceButton, "Content/TargetWorkplaceButton");
    }
}
}
