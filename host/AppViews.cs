// The start (host/): the app's views in scenes 0 and 3: the questions about saves (a corrupt save, old save versions),
// the user report overlay with the plugin's form, the lighting controllers and the analytics flusher.
using System.Collections.Generic;
using System.Linq;
using Rendania.Controller;
using Rendania.Controller.Corsair;
using Rendania.Services;
using Rendania.View.Popups;
using Rendania.View.SaveSupport;
using Rendania.WorldMap.UI;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

namespace Rendania.Host
{
    public static partial class Program
    {
        // the contents of the popups that loading waits on: while one is shown, the player is asked
        static readonly List<GameObject> questions = new List<GameObject>();

        static bool Asking() =>
            questions.Any(q => q != null && q.activeInHierarchy) || Object.FindObjectOfType<ErrorPopup>() != null;

        // ---- scene 0: the save questions and the report overlay live on the main controller, kept across scenes ----
        static void AppViews(GameObject main, GameObject popups, GameObject menu)
        {
            var corruption = Question<SaveCorruptionPopup>(popups, out var content);
            var backup = Child(content, "Backup");
            Set(corruption, "backupButton", backup.AddComponent<Button>());
            Set(corruption, "backupDateText", Child(backup, "DateText").AddComponent<TextMeshProUGUI>());
            Set(corruption, "deleteButton", Child(content, "Delete").AddComponent<Button>());
            Set(corruption, "contactButton", Child(content, "Contact").AddComponent<Button>());
            Set(corruption, "descText", Child(content, "Desc").AddComponent<TextMeshProUGUI>());

            Set(Question<MetaSaveSupportPopup>(menu, out content), "confirmButton", Child(content, "Confirm").AddComponent<Button>());
            Set(Question<WorldSaveSupportPopup>(menu, out content), "confirmButton", Child(content, "Confirm").AddComponent<Button>());
            var game = Question<GameSaveSupportPopup>(menu, out content);
            Set(game, "confirmButton", Child(content, "Confirm").AddComponent<Button>());
            Set(game, "modifierRewardSlot", Child(content, "ModifierReward"));
            Set(game, "currencySlots", new List<MetaCurrencySlot> { CurrencySlot(content) });
            var upgrade = Question<SaveUpgradeDecisionPopup>(menu, out content);
            Set(upgrade, "header", Child(content, "Title").AddComponent<TextMeshProUGUI>());
            Set(upgrade, "desc", Child(content, "Desc").AddComponent<TextMeshProUGUI>());
            var option = Child(content, "Option").AddComponent<SaveUpgradeDecisionPopupButton>();
            Set(option, "button", option.gameObject.AddComponent<Button>());
            Set(option, "text", Child(option.gameObject, "Text").AddComponent<TextMeshProUGUI>());
            Set(upgrade, "buttons", new List<SaveUpgradeDecisionPopupButton> { option });

            var report = Child(main, "ReportController");
            report.AddComponent<Canvas>();
            var overlay = Child(report, "Content");
            var form = Child(overlay, "UserReporting").AddComponent<UserReportingScript>();
            form.form = Child(form.gameObject, "Form");
            form.form.SetActive(false);
            form.summaryInput = Child(form.form, "SummaryInput").AddComponent<TMP_InputField>();
            form.descriptionInput = Child(form.form, "DescriptionInput").AddComponent<TMP_InputField>();
            form.submitButton = Child(form.form, "SubmitReportButton").AddComponent<Button>();
            form.cancelButton = Child(form.form, "CancelReportButton").AddComponent<Button>();
            var controller = report.AddComponent<ReportController>();
            Set(controller, "content", overlay);
            Set(controller, "userReportPopup", form);
            Set(controller, "blend", Child(overlay, "Blend").AddComponent<Image>());

            Child(menu, "CorsairMenuController").AddComponent<CorsairMenuController>();
            Child(menu, "AnalyticsFlusher").AddComponent<AnalyticsFlusher>();
        }

        // ---- scene 3: the world map's lighting ----
        static void WorldAppViews(GameObject world) => Child(world, "CorsairWorldController").AddComponent<CorsairWorldController>();

        // a popup named after its class, its content hidden until it is shown
        static T Question<T>(GameObject parent, out GameObject content) where T : Popup
        {
            var popup = Popup<T>(parent, out content);
            questions.Add(content);
            return popup;
        }
    }
}
