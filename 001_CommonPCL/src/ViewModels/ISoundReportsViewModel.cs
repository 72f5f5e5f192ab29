/*
 * Sound report screen contract. It takes list edits through OnDynSettingChanged and report
 * creation through OnCreateReport, and holds the field values, the chosen media and an email
 * choice. It raises events for list changes, drive status, report status and email, and
 * SoundReportData exposes the report bytes.
 */
using System;
using WingmanX.Models;
using WingmanX.Models.CLink.Packets;
using WingmanX.Models.DynLists;
using WingmanX.Models.SoundReports;

namespace WingmanX.ViewModels
{
    public interface ISoundReportsViewModel
    {
        void OnDynSettingChanged(object sender, SetDynSettingsListArgs args);
        SoundReportsFieldDictionary SoundReports { get; }
        DynSettingsList dynSettingsList { get; set; }
        void OnCreateReport(object sender, EventArgs e);

        event EventHandler<DynSettingsListChangedArgs> DynSettingsListChanged;
        event EventHandler<RecievedDriveStatusArgs> OnRecievedDriveStatus;
        event EventHandler<SoundReportStatusArgs> OnRecievedReportStatus;
        bool ShouldSendEmail { get; set; }
        CLSoundReportDrive SelectedMedia { get; set; }
        event EventHandler OnShouldSendEmail;
        byte[] SoundReportData { get; }
    }

}
