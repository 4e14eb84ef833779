/*
 * Shows a single low-food alert while the low-food preference is on, based on the total stored
 * food counted by the goods service. Two thresholds give hysteresis. The alert appears at or below
 * lowFoodMinToAlert and is hidden only at or above lowFoodMinToResolve, so with values 10 and 30 a
 * stock of 8 raises it, 20 keeps it and 30 clears it.
 */
namespace Rendania.Services.Monitors
{
    using Buildings;

    public class FoodMonitor : GameMonitor
    {
        MonitorAlert current;

        protected override void OnInit()
        {
        }

        protected override bool IsEnabled()
        {
            return Serviceable.ClientPrefsService.AlertsLowFood.Value;
        }

        protected override void OnSlowUpdate()
        {
            CheckForHiding();
            CheckForShowing();
        }

        void CheckForHiding()
        {
            if (!IsShowing())
                return;

            if (!IsEnabled() || GetFoodAmount() >= Config.lowFoodMinToResolve)
                HideAlert();
        }

        void CheckForShowing()
        {
            if (IsShowing())
                return;
            if (!IsEnabled())
                return;

            if (GetFoodAmount() <= Config.lowFoodMinToAlert)
                ShowAlert(CreateAlert());
        }

        void ShowAlert(MonitorAlert alert)
        {
            current = alert;
            AddAlert(current);
        }

        void HideAlert()
        {
            RemoveAlert(current);
            current = null;
        }

        MonitorAlert CreateAlert()
        {
            return new()
            {
                severity = Config.lowFoodSeverity,
                icon = Config.lowFoodIcon,
                text = Config.lowFoodAlert.Text,
                description = Config.lowFoodDescription.Text,
                showTime = GetShowTime(),
                clickCallback = OnAlertClicked,
            };
        }

        void OnAlertClicked(MonitorAlert a)
        {
            // A click asks the blackboard to open the building category named in the config rather
            // than focusing a building.
            Serviceable.GameBlackboardService.BuildingsCategoryRequested
                .OnNext(Config.lowFoodCategoryToOpen);
        }

        int GetFoodAmount()
        {
            return Serviceable.GoodsService.CountStoredFood();
        }

        bool IsShowing()
        {
            // A null current means no alert; HideAlert resets it to null.
            return current != null;
        }
    }
}
