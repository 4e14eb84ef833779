/*
 * States of the user reporting flow, Idle = 0 through SubmittingForm = 3.
 */
using UnityEngine;
using Unity.VisualScripting;

public enum UserReportingState
{
    Idle,
    CreatingUserReport,
    ShowingForm,
    SubmittingForm
}
