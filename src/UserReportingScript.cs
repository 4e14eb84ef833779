// Stand-in for the engine's user reporting plugin: its report form, in the global namespace beside the plugin's
// UserReportingState and UserReportingPlatformType. CreateUserReport has the plugin's client make a report and shows
// the form; submit sends the report with the summary and description typed in, cancel drops it; either way the form
// closes and is Idle again.
using TMPro;
using Unity.Cloud.UserReporting;
using Unity.Cloud.UserReporting.Plugin;
using UnityEngine;
using UnityEngine.UI;

public class UserReportingScript : MonoBehaviour
{
    public GameObject form;
    public TMP_InputField summaryInput;
    public TMP_InputField descriptionInput;
    public Button submitButton;
    public Button cancelButton;

    UserReport report;

    public UserReportingState State { get; private set; }

    void Awake()
    {
        // the client keeps the log from here on, for the reports to carry
        _ = UnityUserReporting.CurrentClient;
        submitButton.onClick.AddListener(SubmitUserReport);
        cancelButton.onClick.AddListener(Close);
    }

    public void CreateUserReport()
    {
        if (State != UserReportingState.Idle)
            return;
        State = UserReportingState.CreatingUserReport;
        report = UnityUserReporting.CurrentClient.CreateUserReport();
        summaryInput.text = descriptionInput.text = "";
        form.SetActive(true);
        State = UserReportingState.ShowingForm;
    }

    void SubmitUserReport()
    {
        if (State != UserReportingState.ShowingForm)
            return;
        State = UserReportingState.SubmittingForm;
        report.Summary = summaryInput.text;
        report.Description = descriptionInput.text;
        UnityUserReporting.CurrentClient.SendUserReport(report);
        Close();
    }

    void Close()
    {
        report = null;
        form.SetActive(false);
        State = UserReportingState.Idle;
    }
}
