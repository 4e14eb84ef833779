/*
 * Shows when the next update is due, taking the timestamp from the saves-support config and
 * formatting it in local time. It runs once after the controller is ready. The panel displays
 * either "today" or a short date, and hides in demo builds, on the Microsoft platform, or once the
 * date has passed.
 */
using System;
using TMPro;
using UnityEngine;

namespace Rendania.View.Menu.Update
{
    public class UpdatePanel : MB
    {
        [SerializeField]
        private TMP_Text timeText;

        private DateTime now;
        private DateTime nextUpdate;

        private void Start()
        {
            CallWhenControllerReady(SetUp);
        }

        private void SetUp()
        {
            SetUpLocalTimes();
            SetUpTimeLeftText();
            SetActive(ShouldBeActive());
        }

        private void SetUpLocalTimes()
        {
            // The current time is captured once at set-up, so an open panel keeps the text it had
            // even if the day changes.
            now = DateTime.Now;
            // The config value is converted from milliseconds and then to local time, so the date
            // checks below compare local calendar days.
            nextUpdate = TimeService.MsToLocalDateTime(Settings.savesSupportConfig.nextUpdateTimestamp)
                .ToLocalTime();
        }

        private void SetUpTimeLeftText()
        {
            timeText.text = GetText("MenuUI_UpdatePanel_TimeLeft", GetTimeLeft());
        }

        private string GetTimeLeft()
        {
            if (IsUpdateToday())
                return GetText("MenuUI_UpdatePanel_Today");

            return RichTextService.FormatDate(nextUpdate, "ddd, dd MMM");
        }

        private bool IsUpdateToday()
        {
            // Only dates are compared. An update at 23:00 today shows the "today" text even when
            // checked at 00:01.
            return now.Date == nextUpdate.Date;
        }

        private bool ShouldBeActive()
        {
            if (Build.isDemo)
                return false;

            // The panel hides only after the update day. On the day itself it stays visible with
            // the "today" text.
            if (IsBehindSchedule())
                return false;

            return Controller.Build.platform != Model.Configs.BuildPlatform.Microsoft;
        }

        private bool IsBehindSchedule()
        {
            return now.Date > nextUpdate.Date;
        }
    }
}
