// Stand-in for the engine's user reporting plugin: its report form, in the global namespace beside the plugin's
// UserReportingState and UserReportingPlatformType. No report service can be reached here, so a report that is begun
// is dropped on the next frame and the form is Idle again.
using UnityEngine;

public class UserReportingScript : MonoBehaviour
{
    public UserReportingState State { get; private set; }

    public void CreateUserReport()
    {
        if (State == UserReportingState.Idle)
            State = UserReportingState.CreatingUserReport;
    }

    void Update()
    {
        State = UserReportingState.Idle;
    }
}
