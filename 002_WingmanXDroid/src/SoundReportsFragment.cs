/*
 * Builds and runs the sound-report screen. It shows a table of labelled controls whose edits go to
 * the view model as settings-list updates, and a button that asks the view model to create a
 * report. OnCreateView attaches the three view models from AppState, builds the table, then raises
 * the urgent-flags event. The property setters tie the fragment's private events to view-model
 * handlers and subscribe to the view model's callbacks; OnDestroyView sets them back to null to
 * detach. Device changes come back through OnDynSettingsListChanged, which finds each control by a
 * tag equal to its settings-list ID, while the media choice, email toggle and email address live
 * only in default shared preferences.
 */
namespace WingmanX.Droid
{
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Preferences;
    using Android.Support.V4.App;
    using Android.Support.V4.Content;
    using Android.Views;
    using Android.Widget;
    using Java.IO;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using WingmanX.Droid.SoundReports;
    using WingmanX.Droid.Utilities;
    using WingmanX.Models;
    using WingmanX.Models.CLink.Packets;
    using WingmanX.Models.DeviceParameters;
    using WingmanX.Models.DynLists;
    using WingmanX.Models.SoundReports;
    using WingmanX.ViewModels;

    public class SoundReportsFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Holds one TableRow per built row index from createTable; EnableOrDisableFields and every
        /// FindViewWithTag lookup search its children.
        /// </summary>
        private TableLayout soundTable;
        /// <summary>
        /// Default shared preferences plus one editor made from them in OnCreateView; each write
        /// calls Apply, which stores in the background. Keys used are TargetMedia, EmailEnable and
        /// EmailTarget.
        /// </summary>
        private ISharedPreferences prefs;
        private ISharedPreferencesEditor editor;
        /// <summary>
        /// Non-null exactly while the please-wait dialog is up; showProgress keeps it to at most
        /// one dialog.
        /// </summary>
        private ProgressDialog busy;

        /// <summary>
        /// Filled in the constructor and sent through updateUrgentFlags each time the view is
        /// created.
        /// </summary>
        private UrgentFlagsStruct urgentFlags;
#pragma warning disable 0649
        /// <summary>
        /// Created in createTable for row 2 and cleared in OnDestroyView after its handler is
        /// removed.
        /// </summary>
        private Switch emailSwitch;
#pragma warning restore 0649
        /// <summary>
        /// The two section counts plus three; it bounds the row loop and sets the table's
        /// WeightSum.
        /// </summary>
        private int numTableRows;

        private ISoundReportsViewModel soundReportsViewModel;
        private IUserSettingsViewModel userSettingsViewModel;
        private IConnectionViewModel connectionViewModel;

        /// <summary>
        /// False whenever no connection view model is attached, so callers need no separate null
        /// check.
        /// </summary>
        private bool connected
        {
            get
            {
                return connectionViewModel != null && connectionViewModel.ConnectionStatus == ConnectionStatus.Connected;
            }
        }

        /////////////////////////////////////////////////////////////////////////

        private event EventHandler<SetDynSettingsListArgs> updateDynSetting = delegate { };
        /// <summary>
        /// Each private event starts with an empty delegate, so raising it before any view model
        /// subscribes does nothing instead of throwing a NullReferenceException.
        /// </summary>
        private event EventHandler<UrgentFlagsStruct> updateUrgentFlags = delegate { };
        private event EventHandler onCreateReport = delegate { };

        /////////////////////////////////////////////////////////////////////////

        public SoundReportsFragment()
        {
            // Only the transport-mode and sound-report-info bits are set; flags3 and both take
            // fields are zeroed.
            urgentFlags.pFlags.flags1 = (byte)ParameterFlags1.TransportMode;
            urgentFlags.pFlags.flags2 = (byte)ParameterFlags2.SoundReportInfo;
            urgentFlags.pFlags.flags3 = 0;
            urgentFlags.takeHandle = 0;
            urgentFlags.takeUpdateMode = 0;
        }

        /////////////////////////////////////////////////////////////////////////

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false: the container only supplies layout parameters and the
            // framework adds the returned view itself.
            View view = inflater.Inflate(Resource.Layout.fragment_sound_reports, container, false);

            if (view == null)
                return null;

            // The view models must be assigned before createTable, which reads
            // SoundReportsViewModel and ConnectionViewModel, and before updateUrgentFlags is
            // raised, since its subscriber is attached by the UserSettingsViewModel setter.
            this.SoundReportsViewModel = AppState.Instance.SoundReportsViewModel;
            this.UserSettingsViewModel = AppState.Instance.UserSettingsViewModel;
            this.ConnectionViewModel = AppState.Instance.ConnectionViewModel;

            ImageButton buttonReport = view.FindViewById<ImageButton>(Resource.Id.sound_report_button);
            // Touch is used rather than Click because the handler tints the button on Down and
            // clears the tint on Up.
            buttonReport.Touch += this.OnCreateReportPressed;

            this.soundTable = view.FindViewById<TableLayout>(Resource.Id.sound_report_table);
            this.soundTable.SetBackgroundColor(DroidApp.dimLight);

            this.prefs = PreferenceManager.GetDefaultSharedPreferences(this.Context);
            this.editor = this.prefs.Edit();

            // savedInstanceState is null on first creation; createTable then takes every value
            // from the view model and preferences.
            this.createTable(savedInstanceState);

            this.updateUrgentFlags(this, this.urgentFlags);

            return view;
        }

        public override void OnDestroyView()
        {
            // Setting the three view models to null runs each setter's unsubscribe step, so none
            // of them calls back into this destroyed view.
            base.OnDestroyView();

            this.SoundReportsViewModel = null;
            this.UserSettingsViewModel = null;
            this.ConnectionViewModel = null;

            // The same button is looked up again so its touch handler can be removed.
            ImageButton buttonReport = View.FindViewById<ImageButton>(Resource.Id.sound_report_button);
            buttonReport.Touch -= this.OnCreateReportPressed;

            if (this.emailSwitch != null)
                this.emailSwitch.CheckedChange -= this.OnSwitchChanged;

            this.emailSwitch = null;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Removes any leftover export before the fields are refreshed.
            this.deleteTempFile();

            // The connection may have changed while the fragment was paused, so field enabling is
            // recomputed here.
            this.EnableOrDisableFields();
        }

        public override void OnPause()
        {
            base.OnPause();
            // Dismisses the busy dialog so it is not left attached to a paused activity.
            this.showProgress(false);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Walks each settings-list ID from SoundReportInfoProject up to but not including
            // NumberSettingsListID and saves its control's state under the ID's decimal string:
            // text for the date field, selected position for spinners, and text for all others.
            // IDs with no matching control are skipped. createTable reads back only the filename
            // row's key, 18 for row 14.
            for (int i = (int)CLSettingsListID.SoundReportInfoProject; i < (int)CLSettingsListID.NumberSettingsListID; i++)
            {
                switch ((CLSettingsListID)i)
                {
                    case CLSettingsListID.SoundReportInfoDate:
                        TextView tFld = (TextView)this.soundTable.FindViewWithTag(i);
                        if (tFld == null)
                            continue;

                        // continue skips the EditText lookup below, which applies only to IDs
                        // outside both case groups.
                        outState.PutString(i.ToString(), tFld.Text);
                        continue;
                    case CLSettingsListID.SoundReportInfoRoll:
                    case CLSettingsListID.SoundReportInfoFileTypeCF:
                    case CLSettingsListID.SoundReportInfoFileTypeSD:
                    case CLSettingsListID.SoundReportInfoSampleRate:
                    case CLSettingsListID.SoundReportInfoBitDepth:
                    case CLSettingsListID.SoundReportInfoToneLevel:
                    case CLSettingsListID.SoundReportInfoFrameRate:

                        Spinner dFld = (Spinner)this.soundTable.FindViewWithTag(i);

                        if (dFld == null)
                            continue;
                        outState.PutInt(i.ToString(), dFld.SelectedItemPosition);
                        continue;
                    default:
                        break;
                }

                EditText f = (EditText)this.soundTable.FindViewWithTag(i);

                if (f != null)
                    outState.PutString(i.ToString(), f.Text);
            }
        }

        /////////////////////////////////////////////////////////////////////////

        public void OnShouldSendEmail(object sender, EventArgs e)
        {
            // Closes the busy dialog opened when the report was requested.
            this.showProgress(false);
            // The email field is found by its SoundReportFields tag; its text becomes the single
            // recipient.
            EditText etEmailTarget = (EditText)this.soundTable.FindViewWithTag((int)SoundReportFields.EmailTarget);
            if (this.canSendEmail())
            {
                // Filesystem data finding code from:
                //  https://android-developers.googleblog.com/2012/09/share-files-with-nearby-devices.html
                var email = new Intent(Intent.ActionSend);
                email.PutExtra(Intent.ExtraEmail, new[] { etEmailTarget.Text.ToString() });
                email.PutExtra(Intent.ExtraSubject, "Wingman Sound Report");

                // FileCreationMode.Private replaces any earlier SoundReport.csv in the app's
                // internal files directory, so each mail carries only the latest report bytes from
                // the view model.
                String filename = "SoundReport.csv";
                Stream outputStream = this.Context.OpenFileOutput(filename, FileCreationMode.Private);
                outputStream.Write(this.soundReportsViewModel.SoundReportData, 0, this.soundReportsViewModel.SoundReportData.Length);
                outputStream.Flush();
                outputStream.Close();

                Java.IO.File f = new Java.IO.File(this.Context.FilesDir + "/" + filename);
                // The authority is the package name plus .fileprovider and must match a
                // FileProvider declared for the app; the mail app can read the internal file only
                // through this content URI and the read grant set below.
                Android.Net.Uri uri = FileProvider.GetUriForFile(Application.Context, Application.Context.PackageName + ".fileprovider", f);

                email.SetFlags(ActivityFlags.GrantReadUriPermission);
                email.PutExtra(Intent.ExtraStream, uri);

                email.SetType("message/rfc822");

                // If the link dropped while the report was produced, a toast replaces the share;
                // with no connection view model attached the mail is still started.
                if (this.connectionViewModel != null && this.connectionViewModel.ConnectionStatus != ConnectionStatus.Connected)
                    Toast.MakeText(this.Context, "Connection Lost", ToastLength.Short).Show();
                else
                    base.StartActivity(email);
            }
        }

        private bool canSendEmail()
        {
            return true;
        }

        public void OnRecievedReportStatus(object sender, SoundReportStatusArgs args)
        {
            // Each known status maps to its own alert and any other value gets the generic failure
            // text; the busy dialog is closed first in every case.
            AlertDialog dlg = null;
            this.showProgress(false);

            switch (args.Result)
            {
                case CLSoundReportStatus.CreatedSuccessfully:
                    dlg = AlertFactory.CreateWithOk(base.Activity, "Save Complete", "Sound Report successfully generated.");
                    break;
                case CLSoundReportStatus.FailedNoWavFiles:
                    dlg = AlertFactory.CreateWithOk(base.Activity, "Save Failed", "No WAV files found in record folder.");
                    break;
                case CLSoundReportStatus.FailedInvalidFolder:
                    dlg = AlertFactory.CreateWithOk(base.Activity, "Save Failed", "Record folder not found.");
                    break;
                default:
                    dlg = AlertFactory.CreateWithOk(base.Activity, "Save Failed", "Sound Report was unable to be created.");
                    break;
            }
            if (dlg != null)
                dlg.Show();
        }

        public void OnRecievedDriveStatus(object sender, RecievedDriveStatusArgs args)
        {
            // A good drive needs no action, and the busy dialog is left open.
            if (args.DriveGood)
                return;

            this.showProgress(false);

            this.showProgress(false);

            AlertDialog dlg = null;
            // MixPre tables skip the media selector row, so the message names the SD card;
            // otherwise it names the media by indexing PickerValuesMedia with SelectedMedia, e.g.
            // SelectedMedia cast from 1 reads element 1.
            if (this.connected && this.ConnectionViewModel.DeviceInfo.IsMixPre())
            {
                dlg = AlertFactory.CreateWithOk(base.Activity, "Drive not online", "The SD Card is not currently online for writing.");
            }
            else
            {
                dlg = AlertFactory.CreateWithOk(base.Activity, "Drive not online", "The selected media " + SoundReportsInfo.PickerValuesMedia[(int)this.soundReportsViewModel.SelectedMedia] + " is not currently online for writing.");
            }

            dlg.Show();
        }

        /////////////////////////////////////////////////////////////////////////

        public void UpdateCurrentSetting(CLSettingsListID settingID, CLSettingsListSetAction setAction, byte index, string settingValue)
        {
            // Every device-bound setting change passes through here; SoundReportDateField is
            // handed this method and calls it directly.
            this.updateDynSetting(this, new SetDynSettingsListArgs(settingID, setAction, index, settingValue));
        }

        private void updateSettingFromSelector(CLSettingsListID setting, byte pos)
        {
            // Spinner changes use SelectItemAtIndex with pos as the list index and an empty value
            // string.
            this.UpdateCurrentSetting(setting, CLSettingsListSetAction.SelectItemAtIndex, pos, string.Empty);
        }

        private void updateSelectedMedia(CLSettingsListID setting, byte pos)
        {
            // The media choice stays local: it is set on the view model and saved as TargetMedia,
            // which createTable reads back on the next build, and no settings-list update is
            // raised.
            this.soundReportsViewModel.SelectedMedia = (CLSoundReportDrive)pos;

            this.editor.PutInt("TargetMedia", pos);
            this.editor.Apply();
        }

        private void updateSettingFromEditText(CLSettingsListID setting, byte pos, string value, View currentView)
        {
            // The keyboard is hidden first, then the typed text is sent with EditAddItem at
            // position pos.
            DisplayUtils.hideSoftKeyboard(Context, currentView);
            this.UpdateCurrentSetting(setting, CLSettingsListSetAction.EditAddItem, pos, value);
        }

        private void updateEmailTarget(CLSettingsListID setting, byte pos, string value, View currentView)
        {
            // The email address is only stored in preferences; it is never sent as a device
            // setting.
            editor.PutString("EmailTarget", value);
            this.editor.Apply();
            DisplayUtils.hideSoftKeyboard(Context, currentView);
        }

        /////////////////////////////////////////////////////////////////////////
        // View-Model hook ups:

        public void OnDynSettingsListChanged(object sender, DynSettingsListChangedArgs args)
        {
            // The list is fetched up front because both the spinner branch and the text branch
            // read its device-side index.
            DynStringList dynString = this.soundReportsViewModel.dynSettingsList.GetDynStringListbyID(args.listID);
            switch (args.listID)
            {
                case CLSettingsListID.SoundReportInfoDate:
                    TextView tFld = (TextView)this.soundTable.FindViewWithTag((int)args.listID);

                    // The date field shows fixed text for indexes 0 and 1 and the device string
                    // otherwise, e.g. selectedIndex 3 shows selectedString.
                    switch (args.selectedIndex)
                    {
                        case 0:
                            tFld.Text = "None";
                            break;
                        case 1:
                            tFld.Text = "System Date";
                            break;
                        default:
                            tFld.Text = args.selectedString;
                            break;
                    }
                    break;
                case CLSettingsListID.SoundReportInfoRoll:
                case CLSettingsListID.SoundReportInfoFileTypeCF:
                case CLSettingsListID.SoundReportInfoFileTypeSD:
                case CLSettingsListID.SoundReportInfoSampleRate:
                case CLSettingsListID.SoundReportInfoBitDepth:
                case CLSettingsListID.SoundReportInfoToneLevel:
                case CLSettingsListID.SoundReportInfoFrameRate:
                    {
                        Spinner sFld = (Spinner)this.soundTable.FindViewWithTag((int)args.listID);
                        // The spinner takes the index stored in the list rather than the one in
                        // args.
                        sFld.SetSelection(dynString.selectedIndexOnDevice);
                    }
                    break;
                default:
                    EditText field = (EditText)this.soundTable.FindViewWithTag((int)args.listID);

                    // No control carries this ID, e.g. its row was not built, so the change is
                    // ignored.
                    if (field == null)
                        return;

                    // Index 0 on the device shows as an empty box rather than the list's first
                    // string: selectedIndexOnDevice 0 gives "" while 2 gives
                    // selectedStringOnDevice.
                    string valueOfDynString = (dynString.selectedIndexOnDevice == 0) ? string.Empty : dynString.selectedStringOnDevice;

                    // Overwriting the text while the user is typing would discard the edit; the
                    // device value is parked in RestoreValue of a SoundReportTextEdit instead, and
                    // other EditTexts keep their text.
                    if (!field.IsInputMethodTarget)
                        field.Text = valueOfDynString;
                    else
                    {
                        SoundReportTextEdit rEdt = field as SoundReportTextEdit;
                        if (rEdt != null)
                            rEdt.RestoreValue = valueOfDynString;
                    }

                    break;
            }
        }

        /////////////////////////////////////////////////////////////////////////

        public void OnConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs args)
        {
            this.EnableOrDisableFields();
        }

        private void EnableOrDisableFields()
        {
            // Sets Enabled to match connected on the second child, the input control, of each row
            // that has at least two children; header and spacer rows have one or none. The walk
            // stops at the first child that is not a TableRow.
            int count = this.soundTable.ChildCount;

            for (int i = 0; i < count; ++i)
            {
                View currentRow = this.soundTable.GetChildAt(i);
                if (!(currentRow is TableRow))
                    break;

                TableRow curTblRow = (TableRow)currentRow;
                if (curTblRow.ChildCount > 1)
                    curTblRow.GetChildAt(1).Enabled = this.connected;
            }
        }

        /////////////////////////////////////////////////////////////////////////

        public void OnCreateReportPressed(object sender, View.TouchEventArgs e)
        {
            ImageButton cr_btn = (ImageButton)sender;
            // Down tints the button and may start a report, Up clears the tint, and other actions
            // are only consumed.
            switch (e.Event.Action)
            {
                case MotionEventActions.Down:
                    cr_btn.SetColorFilter(Color.DimGray, PorterDuff.Mode.Lighten);
                    cr_btn.Invalidate();

                    // A report is requested only while connected, and when email is on
                    // canSendEmail must also pass. The busy dialog opens before the event is
                    // raised so the status callbacks can close it.
                    if (this.connectionViewModel.ConnectionStatus == ConnectionStatus.Connected)
                    {
                        if (!this.soundReportsViewModel.ShouldSendEmail || this.canSendEmail())
                        {
                            this.showProgress(true);
                            this.onCreateReport(this, new EventArgs());
                        }
                    }

                    break;
                case MotionEventActions.Up:
                    cr_btn.ClearColorFilter();
                    cr_btn.Invalidate();
                    break;
            }

            // Marking every touch handled consumes it, so no click or other handling follows.
            e.Handled = true;
        }

        private void createTable(Bundle savedState)
        {
            this.numTableRows = this.soundReportsViewModel.SoundReports.GetSectionCount(0)
                              + this.soundReportsViewModel.SoundReports.GetSectionCount(1)
                              + 3;
            // MixPre is decided once when the table is built; the skipped rows are not added
            // later.
            bool mixPre = this.connected && this.ConnectionViewModel.DeviceInfo.IsMixPre();
            string longestString = string.Empty;

            // Find the longest label string.
            string cFieldString = string.Empty;
            // Scans field indexes 0 to numTableRows - 1 directly; a missing field throws
            // KeyNotFoundException and counts as an empty name.
            for (int i = 0; i < this.numTableRows; i++)
            {
                try
                {
                    cFieldString = this.soundReportsViewModel.SoundReports.GetFromField((SoundReportFields)i).Name;
                }
                catch (KeyNotFoundException)
                {
                    cFieldString = string.Empty;
                }

                if (cFieldString.Length > longestString.Length)
                    longestString = cFieldString;
            }

            // The measuring font size grows with screen density, e.g. density 2.0 gives 20 × 2 +
            // 20 = 60.
            float scale = base.Context.Resources.DisplayMetrics.Density;
            float fontSize = 20.0f * scale;
            fontSize += 20.0f;

            Paint txtPaint = new Paint();
            txtPaint.TextSize = fontSize;

            // Get the ratio (in string space) of the longest string to the available lengh on screen in scren space
            // and assume generous padding
            float colWidth = txtPaint.MeasureText(longestString) / Application.Context.Resources.DisplayMetrics.WidthPixels;
            float colWeight = 1.0f - colWidth;

            // Each row is added with weight 1, so rows share the table's height against this sum.
            this.soundTable.WeightSum = this.numTableRows;

            // Row index i runs from -1 to numTableRows - 1. Rows 1 to 3 map to SoundReportFields i
            // - 1, and rows from 6 up map to field and settings-list ID i + 4, e.g. row 14 is
            // field 18. Rows -1 and 4 stay empty as spacers, and rows 0 and 5 are section headers.
            for (int i = -1; i < this.numTableRows; i++)
            {
                if (mixPre)
                {
                    // Skipped rows produce no TableRow at all, so tag lookups for their IDs find
                    // nothing.
                    switch (i) // Skip the rows the Mix Pre does not support.
                    {
                        case 1:
                        case 6:
                        case 10:
                        case 19:
                        case 21:
                        case 22:
                        case 23:
                        case 24:
                        case 25:
                        case 26:
                        case 27:
                        case 28:
                            continue;
                        default:
                            break;
                    }
                }

                TableRow row = new TableRow(this.soundTable.Context);
                row.WeightSum = 1.0f;

                switch (i)
                {
                    case 0:
                        {
                            TextView sectionHeader = new SoundReportHeader(soundTable.Context);
                            sectionHeader.Text = "Sound Report Options".ToUpper();
                            // A header takes the full row weight of 1.0 on its own.
                            row.AddView(sectionHeader, new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1.0f));
                        }
                        break;
                    case 1:
                        {
                            TextView tview = new SoundReportTextLabel(this.soundTable.Context);
                            tview.Text = this.soundReportsViewModel.SoundReports.GetFromField((SoundReportFields)(i - 1)).Name;
                            row.AddView(tview, new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, colWidth));

                            // Measures the label so its MeasuredHeight can fix the spinner's
                            // height in the cell below.
                            tview.Measure(1, 1);
                            Spinner sp = new SoundReportSelector(this.soundTable.Context, (SoundReportFields)(i - 1), this.soundReportsViewModel.SoundReports.GetFromField((SoundReportFields)(i - 1)).Options, this.updateSelectedMedia);
                            // The saved TargetMedia position, 0 by default, is applied to both the
                            // spinner and the view model so they agree from the start.
                            sp.SetSelection(this.prefs.GetInt("TargetMedia", 0));
                            this.soundReportsViewModel.SelectedMedia = (CLSoundReportDrive)this.prefs.GetInt("TargetMedia", 0);
                            row.AddView(sp, new TableRow.LayoutParams(0, tview.MeasuredHeight, colWeight));
                        }
                        break;
                    case 2:
                        {
                            TextView tview = new SoundReportTextLabel(this.soundTable.Context);
                            tview.Text = this.soundReportsViewModel.SoundReports.GetFromField((SoundReportFields)(i - 1)).Name;
                            row.AddView(tview, new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, colWidth));
                            this.emailSwitch = new Switch(this.soundTable.Context);
                            this.emailSwitch.SetBackgroundColor(DroidApp.lightPrimary);
                            // The switch state comes from EmailEnable, false by default, and is
                            // copied to the view model before the handler is attached, so setting
                            // Checked here does not fire OnSwitchChanged.
                            this.emailSwitch.Checked = this.prefs.GetBoolean("EmailEnable", false);
                            this.soundReportsViewModel.ShouldSendEmail = this.emailSwitch.Checked;
                            this.emailSwitch.CheckedChange += this.OnSwitchChanged;
                            this.emailSwitch.Gravity = GravityFlags.Center;

                            // Wrapping the switch keeps it at its own size, left-aligned and
                            // vertically centred inside the weighted cell.
                            LinearLayout hlayout = new LinearLayout(Context);
                            hlayout.SetGravity(GravityFlags.Left | GravityFlags.CenterVertical);
                            hlayout.AddView(this.emailSwitch, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
                            row.AddView(hlayout, new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, colWeight));

                            row.SetBackgroundColor(DroidApp.lightPrimary);
                        }
                        break;
                    case 3:
                        {
                            TextView tview = new SoundReportTextLabel(this.soundTable.Context);
                            tview.Text = this.soundReportsViewModel.SoundReports.GetFromField((SoundReportFields)(i - 1)).Name;
                            row.AddView(tview, new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, colWidth));
                            EditText edit = new SoundReportTextEdit(this.soundTable.Context, (SoundReportFields)(i - 1), this.soundReportsViewModel, this.updateEmailTarget, Android.Text.InputTypes.TextVariationWebEmailAddress);
                            // Falls back to the field's placeholder text as the actual text when
                            // no address has been saved.
                            edit.Text = this.prefs.GetString("EmailTarget", this.soundReportsViewModel.SoundReports.GetFromField((SoundReportFields)(i - 1)).PlaceHolder);
                            row.AddView(edit, new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, colWeight));
                        }
                        break;
                    case 5:
                        {
                            TextView sectionHeader = new SoundReportHeader(this.soundTable.Context);
                            sectionHeader.Text = "Sound Report Info".ToUpper();
                            row.AddView(sectionHeader, new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1.0f));
                        }
                        break;
                    // Spinners
                    case 21:
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                    case 27:
                    case 28:
                        {
                            TextView tview = new SoundReportTextLabel(this.soundTable.Context);
                            tview.Text = this.soundReportsViewModel.SoundReports.GetFromField((SoundReportFields)(i + 4)).Name;
                            row.AddView(tview, new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, colWidth));
                            tview.Measure(1, 1);
                            Spinner sp = new SoundReportSelector(this.soundTable.Context, (SoundReportFields)(i + 4), this.soundReportsViewModel.SoundReports.GetFromField((SoundReportFields)(i + 4)).Options, this.updateSettingFromSelector);
                            // These rows map to IDs 25 and 27 to 32; each spinner starts at the
                            // device's selected index.
                            sp.SetSelection(this.soundReportsViewModel.dynSettingsList.GetDynStringListbyID((CLSettingsListID)(i + 4)).selectedIndexOnDevice);
                            row.AddView(sp, new TableRow.LayoutParams(0, tview.MeasuredHeight, colWeight));
                        }
                        break;
                    // Filenames
                    case 14:
                        {
                            TextView tview = new SoundReportTextLabel(this.soundTable.Context);
                            tview.Text = this.soundReportsViewModel.SoundReports.GetFromField((SoundReportFields)(i + 4)).Name;
                            row.AddView(tview, new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, colWidth));
                            EditText edit = new SoundReportTextEdit(this.soundTable.Context, (SoundReportFields)(i + 4), this.soundReportsViewModel, this.updateSettingFromEditText, Android.Text.InputTypes.TextVariationWebEmailAddress);
                            // When recreated, the filename text comes from saved state key 18, or
                            // is empty if that key is missing; otherwise it comes from the device
                            // string.
                            if (savedState != null)
                                edit.Text = savedState.GetString((i + 4).ToString(), string.Empty);
                            else
                                edit.Text = this.soundReportsViewModel.dynSettingsList.GetDynStringListbyID((CLSettingsListID)(i + 4)).selectedStringOnDevice;
                            row.AddView(edit, new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, colWeight));
                        }
                        break;
                    // Single Items.
                    case 13:
                    case 18:
                        {
                            TextView tview = new SoundReportTextLabel(this.soundTable.Context);
                            tview.Text = this.soundReportsViewModel.SoundReports.GetFromField((SoundReportFields)(i + 4)).Name;
                            row.AddView(tview, new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, colWidth));
                            // The phone input class brings up a numeric keypad.
                            EditText edit = new SoundReportTextEdit(this.soundTable.Context, (SoundReportFields)(i + 4), this.soundReportsViewModel, this.updateSettingFromEditText, Android.Text.InputTypes.ClassPhone);
                            edit.Text = this.soundReportsViewModel.dynSettingsList.GetDynStringListbyID((CLSettingsListID)(i + 4)).selectedStringOnDevice;
                            row.AddView(edit, new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, colWeight));
                        }
                        break;
                    case 10:
                        {
                            TextView tview = new SoundReportTextLabel(this.soundTable.Context);
                            tview.Text = this.soundReportsViewModel.SoundReports.GetFromField((SoundReportFields)(i + 4)).Name;
                            row.AddView(tview, new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, colWidth));

                            // The date field receives UpdateCurrentSetting directly, and its tag
                            // is set here explicitly to i + 4, which is 14, so the tag lookups in
                            // OnSaveInstanceState and OnDynSettingsListChanged can find it.
                            EditText edit = new SoundReportDateField(this.soundTable.Context, this.UpdateCurrentSetting);
                            edit.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
                            edit.Hint = this.soundReportsViewModel.SoundReports.GetFromField((SoundReportFields)(i + 4)).PlaceHolder;
                            edit.Tag = i + 4;
                            edit.Text = this.soundReportsViewModel.dynSettingsList.GetDynStringListbyID((CLSettingsListID)(i + 4)).selectedStringOnDevice;

                            row.AddView(edit, new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, colWeight));
                        }
                        break;
                    case -1:
                    case 4:
                        // These rows stay empty but are still added to the table below as spacers.
                        break;
                    default:
                        {
                            TextView tview = new SoundReportTextLabel(this.soundTable.Context);
                            tview.Text = this.soundReportsViewModel.SoundReports.GetFromField((SoundReportFields)(i + 4)).Name;
                            row.AddView(tview, new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, colWidth));
                            EditText edit = new SoundReportTextEdit(this.soundTable.Context, (SoundReportFields)(i + 4), this.soundReportsViewModel, this.updateSettingFromEditText, 0);
                            edit.Text = this.soundReportsViewModel.dynSettingsList.GetDynStringListbyID((CLSettingsListID)(i + 4)).selectedStringOnDevice;
                            row.AddView(edit, new TableRow.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, colWeight));
                        }
                        break;
                }

                // Height 0 with weight 1 makes rows share the table height equally; the 1 px left,
                // right and bottom margins leave gaps where the table background shows through.
                TableLayout.LayoutParams rlp = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 1.0f);
                rlp.SetMargins(1, 0, 1, 1);
                soundTable.AddView(row, rlp);
            }
        }

        private void OnSwitchChanged(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The toggle is mirrored to the view model, which OnCreateReportPressed checks, and
            // saved as EmailEnable for the next build.
            this.soundReportsViewModel.ShouldSendEmail = e.IsChecked;

            this.editor.PutBoolean("EmailEnable", e.IsChecked);
            this.editor.Apply();
        }

        private void deleteTempFile()
        {
            // Java's File.Delete returns false without throwing when the file does not exist.
            Java.IO.File file = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads) + "/Sound Report.csv");
            file.Delete();
        }

        private void showProgress(bool showHide)
        {
            if (showHide)
            {
                // Indeterminate and not cancelable, so Back cannot close it and only
                // showProgress(false) does; repeated calls with true keep the single dialog.
                if (this.busy == null)
                    this.busy = ProgressDialog.Show(this.Context, "", "Please Wait", true, false);
            }
            else
            {
                if (this.busy != null)
                {
                    // Dismiss hides the dialog, Dispose releases it, and nulling the field lets
                    // the next request show a new one.
                    this.busy.Dismiss();
                    this.busy.Dispose();
                    this.busy = null;
                }
            }
        }

        /////////////////////////////////////////////////////////////////////////

        public ISoundReportsViewModel SoundReportsViewModel
        {
            get { return this.soundReportsViewModel; }
            set
            {
                // Handlers are removed from the old view model before the swap, so a replaced view
                // model stops receiving this fragment's events, and assigning the same instance
                // again does not subscribe twice.
                if (this.soundReportsViewModel != null)
                {
                    this.updateDynSetting -= this.soundReportsViewModel.OnDynSettingChanged;
                    this.onCreateReport -= this.soundReportsViewModel.OnCreateReport;
                    this.soundReportsViewModel.DynSettingsListChanged -= this.OnDynSettingsListChanged;
                    this.soundReportsViewModel.OnRecievedReportStatus -= this.OnRecievedReportStatus;
                    this.soundReportsViewModel.OnRecievedDriveStatus -= this.OnRecievedDriveStatus;
                    this.soundReportsViewModel.OnShouldSendEmail -= this.OnShouldSendEmail;
                }

                this.soundReportsViewModel = value;

                if (this.soundReportsViewModel != null)
                {
                    // updateDynSetting and onCreateReport carry requests out to the view model;
                    // the four subscriptions below bring its results back.
                    this.updateDynSetting += this.soundReportsViewModel.OnDynSettingChanged;
                    this.onCreateReport += this.soundReportsViewModel.OnCreateReport;
                    this.soundReportsViewModel.DynSettingsListChanged += this.OnDynSettingsListChanged;
                    this.soundReportsViewModel.OnRecievedReportStatus += this.OnRecievedReportStatus;
                    this.soundReportsViewModel.OnRecievedDriveStatus += this.OnRecievedDriveStatus;
                    this.soundReportsViewModel.OnShouldSendEmail += this.OnShouldSendEmail;
                }
            }
        }

        /////////////////////////////////////////////////////////////////////////

        public IUserSettingsViewModel UserSettingsViewModel
        {
            get { return this.userSettingsViewModel; }
            set
            {
                if (this.userSettingsViewModel != null)
                {
                    // The old view model stops receiving urgent-flag updates before the new one is
                    // attached.
                    this.updateUrgentFlags -= this.userSettingsViewModel.OnUpdateUrgentFlags;
                }

                this.userSettingsViewModel = value;

                if (this.userSettingsViewModel != null)
                {
                    this.updateUrgentFlags += this.userSettingsViewModel.OnUpdateUrgentFlags;
                }
            }
        }

        public IConnectionViewModel ConnectionViewModel
        {
            get { return this.connectionViewModel; }
            set
            {
                if (this.connectionViewModel != null)
                {
                    // Unsubscribing first keeps a replaced connection view model from toggling
                    // this fragment's fields.
                    this.connectionViewModel.ConnectionStatusChanged -= this.OnConnectionStatusChanged;
                }

                this.connectionViewModel = value;

                if (this.connectionViewModel != null)
                {
                    this.connectionViewModel.ConnectionStatusChanged += this.OnConnectionStatusChanged;
                }
            }
        }
    }
}
