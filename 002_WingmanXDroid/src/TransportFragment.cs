/*
 * Drives the recorder's transport screen: it shows file time, timecode and frame rate, the record,
 * stop, circle, false-take/play and connection buttons, a meters block and, on tablets, scene,
 * take and notes fields handled by a TransportTextSaver. OnCreateView finds the views and assigns
 * view models from AppState.Instance, and each view-model property setter moves its event handlers
 * from the old instance to the new one, so assigning null in OnDestroyView unsubscribes.
 * View-model events update labels and call updateTransportModeImage, and OnResume calls the same
 * handlers directly to catch up with current state. Button presses raise the private
 * updateTransport event, which the TransportViewModel setter routes to the view model's
 * OnSetTransport. Two 500 ms timers flip flags so the play and record images blink while paused or
 * pending.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Graphics;
using Android.Support.V4.App;

using WingmanX;
using WingmanX.Models;
using WingmanX.Models.CLink;
using WingmanX.Models.CLink.Packets;
using WingmanX.ViewModels;
using WingmanX.Models.Transport;
using WingmanX.Models.Meters;
using WingmanX.Models.Timers;


using WingmanX.Droid.HelperViews;
using WingmanX.Droid.Utilities;
using WingmanX.Droid.Meters;




namespace WingmanX.Droid
{
    /// <summary>
    /// DisablePage is the IDrawingDisableable member; the fragment keeps its own copy and hands it
    /// on to the meters block.
    /// </summary>
    public class TransportFragment : Android.Support.V4.App.Fragment, Meters.IDrawingDisableable
    {

        private bool LogLifecycle = false; // DEBUG ONLY


        //new members to help consolidate some things
        private WingmanX.Models.Timers.Timer PauseButtonTimer = null;
        /// <summary>
        /// Current blink phase of the play image while paused; outside pause OnTransportChanged
        /// sets it to whether the transport is playing.
        /// </summary>
        bool PlayButtonGreen = false;
        /// <summary>
        /// Started only while the status is RecPending; its ticks flip RecordButtonRed.
        /// </summary>
        private WingmanX.Models.Timers.Timer RecPendingTimer = null;
        /// <summary>
        /// Blink phase of the record image during RecPending; otherwise OnTransportChanged sets it
        /// to whether the transport is recording.
        /// </summary>
        bool RecordButtonRed = false;
        /// <summary>
        /// Each tick flips the phase and redraws, so a 500 ms period shows the play image on for
        /// half a second and off for half a second.
        /// </summary>
        private void OnPauseButtonTimer()
        {
            PlayButtonGreen = !PlayButtonGreen;

            updateTransportModeImage();
        }
        /// <summary>
        /// Same blink as the pause timer, applied to the record image while a recording is pending.
        /// </summary>
        private void OnRecPendingButtonTimer()
        {
            RecordButtonRed = !RecordButtonRed;

            updateTransportModeImage();
        }

        //=========================================
        // Android Activity Lifecycle overrides
        //-----------------------------------------
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment returns the view and Android adds it to
            // the container itself.
            View view = LayoutInflater.FromContext(this.Context).Inflate(WingmanX.Droid.Resource.Layout.fragment_transport, container, false);

            //---------------------------
            // Meters
            metersBlock = view.FindViewById<WingmanX.Droid.Meters.MetersBlock>(WingmanX.Droid.Resource.Id.metersBlock);
            // These two subscriptions on the AppState singleton are removed in OnDestroyView;
            // otherwise the singleton would keep calling a block whose view is gone.
            WingmanX.Models.AppState.Instance.MeterViewModel.MetersChanged += metersBlock.OnUpdateMeters;
            WingmanX.Models.AppState.Instance.MeterViewModel.MetersLayoutChanged += metersBlock.OnUpdateMeterLayout;
            metersBlock.MetersViewModel = WingmanX.Models.AppState.Instance.MeterViewModel;
            metersBlock.UserSettingsViewModel = WingmanX.Models.AppState.Instance.UserSettingsViewModel;
            metersBlock.TakeListViewModel = WingmanX.Models.AppState.Instance.TakeListViewModel;
            metersBlock.ConnectionViewModel = WingmanX.Models.AppState.Instance.ConnectionViewModel;
            metersBlock.TransportViewModel = WingmanX.Models.AppState.Instance.TransportViewModel;
            // metersBlock was null until just above, so a DisablePage assignment made before this
            // point could not reach it; this copies the flag set so far.
            metersBlock.DisablePage = this.DisablePage;   // no hurt in being redundant
            // Lays out the meters once right away instead of waiting for the first layout event
            // from the view model.
            metersBlock.OnUpdateMeterLayout(this, new WingmanX.Models.Meters.MeterLayoutChangedEventArgs(true));


            //--------------------------------
            //Meter Stuffs
            TransportViewModel = AppState.Instance.TransportViewModel;
            UserSettingsViewModel = AppState.Instance.UserSettingsViewModel;
            TimecodeViewModel = AppState.Instance.TimecodeViewModel;
            ConnectionViewModel = AppState.Instance.ConnectionViewModel;
            TakeListViewModel = AppState.Instance.TakeListViewModel;
            TimecodeViewModel = AppState.Instance.TimecodeViewModel;

            background = view.FindViewById<LinearLayout>(WingmanX.Droid.Resource.Id.background);
            // Uses FocusChange, not Click; OnBackgroundClicked acts only when the background gains
            // focus.
            background.FocusChange += OnBackgroundClicked;

            fileTimeLabel = (TextView)view.FindViewById(WingmanX.Droid.Resource.Id.file_time_label);
            fileTimeLabel.SetTypeface(DisplayUtils.HelveticaBold, TypefaceStyle.Bold);

            // The big timecode label is an auto-resizing view and is flagged to size its text on
            // first layout.
            timeCodeLabel = (HelperViews.AutoResizeTextView)view.FindViewById(WingmanX.Droid.Resource.Id.time_code_label);
            timeCodeLabel.SetTypeface(DisplayUtils.HelveticaBold, TypefaceStyle.Bold);
            timeCodeLabel.NeedsResize = true;

            frameRateLabel = (TextView)view.FindViewById(WingmanX.Droid.Resource.Id.frame_rate_label);
            frameRateLabel.SetTypeface(DisplayUtils.HelveticaBold, TypefaceStyle.Bold);

            recordButton = view.FindViewById<ImageButton>(WingmanX.Droid.Resource.Id.record_button);
            stopButton = view.FindViewById<ImageButton>(WingmanX.Droid.Resource.Id.stop_button);
            circleButton = view.FindViewById<ImageButton>(WingmanX.Droid.Resource.Id.circle_button);
            falseButton = view.FindViewById<ImageButton>(WingmanX.Droid.Resource.Id.false_button);
            connectionButton = view.FindViewById<ImageButton>(WingmanX.Droid.Resource.Id.connection_button);

            timecodeBlockLayout = view.FindViewById<ViewGroup>(WingmanX.Droid.Resource.Id.timecodeBlockLayout);

            // On phones these fields are never looked up and stay null; TransportTextSaver then
            // receives nulls, and OnFeatureModeChanged skips them by testing currentSceneField.
            if (DisplayUtils.Tablet())
            {
                currentSceneField = view.FindViewById<HelperViews.UnfocusableEditText>(WingmanX.Droid.Resource.Id.current_scene_field);
                currentSceneLabel = view.FindViewById<TextView>(WingmanX.Droid.Resource.Id.current_scene_label);
                currentTakeField = view.FindViewById<HelperViews.UnfocusableEditText>(WingmanX.Droid.Resource.Id.current_take_field);
                currentTakeLabel = view.FindViewById<TextView>(WingmanX.Droid.Resource.Id.current_take_label);
                currentNotesField = view.FindViewById<HelperViews.UnfocusableEditText>(WingmanX.Droid.Resource.Id.current_notes_field);
                currentNotesLabel = view.FindViewById<TextView>(WingmanX.Droid.Resource.Id.current_notes_label);

                nextSceneField = view.FindViewById<HelperViews.UnfocusableEditText>(WingmanX.Droid.Resource.Id.next_scene_field);
                nextSceneLabel = view.FindViewById<TextView>(WingmanX.Droid.Resource.Id.next_scene_label);
                nextTakeField = view.FindViewById<HelperViews.UnfocusableEditText>(WingmanX.Droid.Resource.Id.next_take_field);
                nextTakeLabel = view.FindViewById<TextView>(WingmanX.Droid.Resource.Id.next_take_label);
                nextNotesField = view.FindViewById<HelperViews.UnfocusableEditText>(WingmanX.Droid.Resource.Id.next_notes_field);
                nextNotesLabel = view.FindViewById<TextView>(WingmanX.Droid.Resource.Id.next_notes_label);

                currentLabel = view.FindViewById<TextView>(WingmanX.Droid.Resource.Id.current_label);
                nextLabel = view.FindViewById<TextView>(WingmanX.Droid.Resource.Id.next_label);
            }
            // Looked up on every device, unlike the scene, take and notes fields above.
            currentFileName = (TextView)view.FindViewById(WingmanX.Droid.Resource.Id.current_file_name);

            // Built after the view models are assigned so the three values copied just below are
            // already set; later TakeListViewModel changes reach it through that property's
            // setter.
            textFieldManager = new WingmanX.Droid.Utilities.TransportTextSaver(this.Activity, currentFileName,
                currentSceneField, currentTakeField, currentNotesField,
                nextSceneField, nextTakeField, nextNotesField);

            textFieldManager.TakeListViewModel = this.TakeListViewModel;
            textFieldManager.TransportViewModel = this.TransportViewModel;
            textFieldManager.ConnectionViewModel = this.ConnectionViewModel;

            recordButton.Click += recordButtonAction;
            stopButton.Click += stopButtonAction;
            circleButton.Click += circleButtonAction;
            falseButton.Click += falseButtonAction;
            connectionButton.Click += ConnectionButtonAction;


            // Both timers tick every 500 ms; OnTransportChanged alone starts and stops them.
            PauseButtonTimer = new WingmanX.Models.Timers.Timer(TimeSpan.FromMilliseconds(500), OnPauseButtonTimer);
            RecPendingTimer = new WingmanX.Models.Timers.Timer(TimeSpan.FromMilliseconds(500), OnRecPendingButtonTimer);

            // hide keyboard if it is visible
            DisplayUtils.hideSoftKeyboard(this.Context, view);

            return view;
        }

        //=========================================
        public override void OnResume()
        {
            // Calls the event handlers directly with empty args so labels, buttons and visibility
            // match the current view-model state when the screen returns.
            base.OnResume();

            OnUpdateTC(this, new EventArgs());
            OnTransportChanged(this, new EventArgs());
            OnFrameRateChanges(this, new EventArgs());
            OnFeatureModeChanged(this, new EventArgs());

            // needed to make sure connection state is up to date.
            if (connectionViewModel != null)
                this.OnConnectionStatusChanged(this, new ConnectionStatusChangedEventArgs(connectionViewModel.ConnectionStatus));

            if (textFieldManager != null)
            {
                // the connection state check is important in case this is called while the CLink connection is in Error Disabled mode - to protect from allowing input when disabled.
                // note that this was a probem if mid TC change actions are open when device disconnects and user opens TransportFragment tab.
                textFieldManager.EnableTakeTextUI();

                // Refreshes the take text after enabling, so the fields show the current and next
                // take values.
                textFieldManager.UpdateTakeTextUI();
            }
        }
        /// <summary>
        /// Reverses OnCreateView: removes event handlers, detaches the meters block and text
        /// manager, clears the view models through their setters, and stops the blink timers.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();

            //----------------------------
            // Meters
            //---------------------
            WingmanX.Models.AppState.Instance.MeterViewModel.MetersChanged -= metersBlock.OnUpdateMeters;
            WingmanX.Models.AppState.Instance.MeterViewModel.MetersLayoutChanged -= metersBlock.OnUpdateMeterLayout;
            metersBlock.MetersViewModel = null;
            metersBlock.UserSettingsViewModel = null;
            metersBlock.TakeListViewModel = null;
            metersBlock.ConnectionViewModel = null;
            metersBlock.TransportViewModel = null;

            //------------------------
            // Button Actions
            //--------------------
            background.FocusChange -= OnBackgroundClicked;

            // Set to null after being torn down so the null checks in OnResume, OnTransportChanged
            // and OnConnectionStatusChanged skip it from now on.
            textFieldManager.SelfDestruct();
            textFieldManager = null;

            //-----------------------------
            // Member variables
            //-------------------
            TransportViewModel = null;
            UserSettingsViewModel = null;
            TimecodeViewModel = null;
            ConnectionViewModel = null;
            TakeListViewModel = null;
            TimecodeViewModel = null;

            // Stopped before being dropped so no later tick flips a flag and redraws views that
            // are being destroyed.
            PauseButtonTimer.Stop();
            PauseButtonTimer = null;

            RecPendingTimer.Stop();
            RecPendingTimer = null;
        }
        // END Android Lifecycle
        //*********************************************************************

        private void OnBackgroundClicked(object sender, View.FocusChangeEventArgs e)
        {
            // Runs only when focus arrives on the background: the keyboard is hidden and
            // track-name editing in the meters block is ended.
            if (e.HasFocus)
            {
                DisplayUtils.hideSoftKeyboard(this.Context, this.View);
                metersBlock.IsEditingTrackName = false;
            }
        }


        private void OnUpdateTC(object sender, EventArgs e)
        {
            UpdateTimecodeText();
        }
        /// <summary>
        /// Chooses which time goes in which label by mode and writes it; OnUpdateTC,
        /// OnFeatureModeChanged and OnResume all end up here.
        /// </summary>
        private void UpdateTimecodeText()
        {
            // Labels are null before OnCreateView, and since _disablePage starts true the text is
            // left as it is until the page is enabled.
            if (fileTimeLabel == null || timeCodeLabel == null) { return; }
            if (DisablePage) return;

            // In music mode the large label shows file time and the small one is blank; otherwise
            // the small label shows file time and the large one shows generator timecode.
            if (UserSettingsViewModel.IsInMusicMode)
            {
                fileTimeLabel.Text = string.Empty;

                timeCodeLabel.Text = this.TimecodeViewModel.FileTime.FileTimeString;
            }
            else
            {
                fileTimeLabel.Text = this.TimecodeViewModel.FileTime.FileTimeString;

                timeCodeLabel.Text = this.TimecodeViewModel.GeneratorTimecode.TimecodeString;
            }

            // Forces a redraw of the auto-resizing label after its text changes.
            timeCodeLabel.Invalidate();
        }


        public void OnFrameRateChanges(object sender, EventArgs e)
        {
            // Guards calls that arrive before the view exists.
            if (frameRateLabel == null) { return; }

            frameRateLabel.Text = TimecodeViewModel.GeneratorTimecode.FrameRateString;
        }


        /// <summary>
        /// Starts or stops both blink timers to match the new status, redraws the buttons, then
        /// resets the take text editing.
        /// </summary>
        public void OnTransportChanged(object sender, EventArgs e)
        {
            // While paused the timer drives the blink; on any other status the flag is set to the
            // real playing state, so the image is steady once the pause ends.
            if (TransportViewModel.TransportStatus.IsPaused())
            {
                PauseButtonTimer.Start();
            }
            else
            {
                PlayButtonGreen = TransportViewModel.TransportStatus.IsPlaying();
                PauseButtonTimer.Stop();
            }

            // RecPending works the same way: record blinks while pending and otherwise shows red
            // only when actually recording.
            if (TransportViewModel.TransportStatus == TransportStatus.RecPending)
            {
                RecPendingTimer.Start();
            }
            else
            {
                RecordButtonRed = TransportViewModel.TransportStatus.IsRecording();
                RecPendingTimer.Stop();
            }

            updateTransportModeImage();

            // textFieldManager is null before OnCreateView builds it and after OnDestroyView, so
            // only the button images are updated then.
            if (textFieldManager == null) { return; }

            // Currently uses "man_actions" not to clear TPM text fields, but unsure about this in mode changes.
            textFieldManager.CancelEditing(true);
            // Editing is cancelled on every transport change before the take fields are enabled
            // again.
            textFieldManager.EnableTakeTextUI();
        }

        /// <summary>
        /// Applies the mode and metadata feature flags to the false/play button, to the tablet
        /// field labels and visibility, and then redraws the images and time text.
        /// </summary>
        private void OnFeatureModeChanged(object sender, EventArgs e)
        {
            if (falseButton == null) { return; }

            bool inMusicMode = UserSettingsViewModel.IsInMusicMode;

            // In music mode this button acts as play, so it is always enabled there; otherwise it
            // follows the FalseTakeEnabled flag.
            falseButton.Enabled = inMusicMode || UserSettingsViewModel.MetadataFeaturesEnabled.HasFlag(ModeEnabledMetadataOptions.FalseTakeEnabled);

            // Notes appear only outside music mode and only when NotesVisible is set.
            bool notesEnabled = !inMusicMode && UserSettingsViewModel.MetadataFeaturesEnabled.HasFlag(ModeEnabledMetadataOptions.NotesVisible);

            // Invisible keeps the space and Gone collapses it. In music mode every field uses
            // Invisible; outside music mode only notes can be hidden, and they collapse with Gone.
            // Example: not music mode and NotesVisible off gives scene and take Visible and notes
            // Gone.
            ViewStates hiddenVisibility = inMusicMode ? ViewStates.Invisible : ViewStates.Gone;
            // currentSceneField stands in for all tablet views, which are found together in
            // OnCreateView.
            if (currentSceneField != null)
            {
                // update display of labels
                currentSceneLabel.Text = UserSettingsViewModel.MetadataFeaturesEnabled.HasFlag(ModeEnabledMetadataOptions.SceneTakeLabels) ? "SCENE" : "NAME";
                currentTakeLabel.Text = UserSettingsViewModel.MetadataFeaturesEnabled.HasFlag(ModeEnabledMetadataOptions.SceneTakeLabels) ? "TAKE" : "NUMBER";

                currentLabel.Visibility = inMusicMode ? hiddenVisibility : ViewStates.Visible;
                currentTakeLabel.Visibility = inMusicMode ? hiddenVisibility : ViewStates.Visible;
                currentTakeField.Visibility = inMusicMode ? hiddenVisibility : ViewStates.Visible;
                currentSceneLabel.Visibility = inMusicMode ? hiddenVisibility : ViewStates.Visible;
                currentSceneField.Visibility = inMusicMode ? hiddenVisibility : ViewStates.Visible;
                currentNotesField.Visibility = notesEnabled ? ViewStates.Visible : hiddenVisibility;
                currentNotesLabel.Visibility = notesEnabled ? ViewStates.Visible : hiddenVisibility;

                nextSceneLabel.Text = UserSettingsViewModel.MetadataFeaturesEnabled.HasFlag(ModeEnabledMetadataOptions.SceneTakeLabels) ? "SCENE" : "NAME";
                nextTakeLabel.Text = UserSettingsViewModel.MetadataFeaturesEnabled.HasFlag(ModeEnabledMetadataOptions.SceneTakeLabels) ? "TAKE" : "NUMBER";

                nextLabel.Visibility = inMusicMode ? hiddenVisibility : ViewStates.Visible;
                nextTakeLabel.Visibility = inMusicMode ? hiddenVisibility : ViewStates.Visible;
                nextTakeField.Visibility = inMusicMode ? hiddenVisibility : ViewStates.Visible;
                nextSceneLabel.Visibility = inMusicMode ? hiddenVisibility : ViewStates.Visible;
                nextSceneField.Visibility = inMusicMode ? hiddenVisibility : ViewStates.Visible;
                nextNotesField.Visibility = notesEnabled ? ViewStates.Visible : hiddenVisibility;
                nextNotesLabel.Visibility = notesEnabled ? ViewStates.Visible : hiddenVisibility;
            }
            // The false/play image and the timecode layout both depend on mode, so both are
            // redrawn here.
            updateTransportModeImage();
            UpdateTimecodeText();
        }

        /// <summary>
        /// Only the MediaNotFinalized and MediaFull codes produce a dialog; any other code is
        /// ignored, and so is everything while the page is disabled.
        /// </summary>
        public void OnTransportControlError(object sender, CLinkPacket.MixPreTransportErrorCodes code)
        {
            if (DisablePage) return;

            if (code == CLinkPacket.MixPreTransportErrorCodes.MediaNotFinalized)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
                builder.SetTitle("Cannot Record")
                       .SetMessage("No media is available.")
                       .SetCancelable(false)
                       .SetPositiveButton("OK", delegate { });
                builder.Create().Show();
            }
            else if (code == CLinkPacket.MixPreTransportErrorCodes.MediaFull)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
                builder.SetTitle("Cannot Record")
                       .SetMessage("Media is full.")
                       .SetCancelable(false)
                       .SetPositiveButton("OK", delegate { });
                builder.Create().Show();
            }
        }


        /// <summary>
        /// Starting with an empty delegate means the event can be raised without a null check; the
        /// TransportViewModel setter adds and removes OnSetTransport on it.
        /// </summary>
        private event EventHandler<TransportStatusArgs> updateTransport = delegate { };

        /// <summary>
        /// Needs a Connected status. With zero armed tracks it shows a dialog; a MixPre device
        /// first asks the view model for drive status, and any other device raises a Record request
        /// directly.
        /// </summary>
        private void recordButtonAction(object sender, System.EventArgs e)
        {
            if (ConnectionViewModel.ConnectionStatus != ConnectionStatus.Connected) { return; }

            if (userSettingsViewModel.trackArms == 0)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
                builder.SetTitle("Cannot Record")
                       .SetMessage("You cannot record if no tracks are armed or no media is available.")
                       .SetCancelable(false)
                       .SetPositiveButton("OK", delegate { });
                builder.Create().Show();
            }
            else
            {
                // MIXPRE Specific Code
                if (ConnectionViewModel.DeviceInfo.IsMixPre())
                {
                    transportViewModel.GetMixPreRecordDriveStatus();
                }
                else
                {
                    updateTransport(this, new TransportStatusArgs(TransportStatus.Record));
                }
            }
        }

        /// <summary>
        /// Raises a Stop request through updateTransport whenever the device is connected, whatever
        /// the current transport status.
        /// </summary>
        private void stopButtonAction(object sender, System.EventArgs e)
        {
            if (IsConnected == false) { return; }

            updateTransport(this, new TransportStatusArgs(TransportStatus.Stop));
        }

        /// <summary>
        /// Toggles the circled flag on the current take. Nothing happens when not connected or on a
        /// MixPre, and a dialog is shown instead while recording or when the take is mp3.
        /// </summary>
        private void circleButtonAction(object sender, System.EventArgs e)
        {
            if (IsConnected == false) { return; }

            // don't allow with MixPre
            if (ConnectionViewModel.DeviceInfo.IsMixPre()) { return; }

            // The take is fetched before the checks; the recording check below comes first, so a
            // recording in progress blocks the toggle even for an mp3 take.
            WingmanX.Models.TakeList.Take take = _takeListViewModel.TakeList.CurrentTake();

            if (TransportViewModel.TransportStatus.IsRecording())
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
                builder.SetTitle("Circle Take")
                       .SetMessage("Circle take is not allowed during recording.")
                       .SetCancelable(false)
                       .SetPositiveButton("OK", delegate { });
                builder.Create().Show();
            }
            else if (take.IsMP3)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
                builder.SetTitle("Circle Take")
                       .SetMessage("An mp3 take cannot be circled.")
                       .SetCancelable(false)
                       .SetPositiveButton("OK", delegate { });
                builder.Create().Show();
            }
            else
            {
                take.Circled = !take.Circled;
            }
        }

        /// <summary>
        /// The same button plays in music mode and marks a false take otherwise, the same split
        /// that sets its image in updateTransportModeImage.
        /// </summary>
        private void falseButtonAction(object sender, System.EventArgs e)
        {
            if (ConnectionViewModel.ConnectionStatus != ConnectionStatus.Connected) { return; }

            if (UserSettingsViewModel.IsInMusicMode)
            {
                playButtonAction();
            }
            else
            {
                falseTakeAction();
            }
        }

        /// <summary>
        /// Play is refused with a dialog while recording; otherwise a Play request is raised
        /// through updateTransport.
        /// </summary>
        private void playButtonAction()
        {
            if (TransportViewModel.TransportStatus.IsRecording())
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
                builder.SetMessage("Play is not allowed during recording")
                       .SetCancelable(false)
                       .SetPositiveButton("OK", delegate { });
                builder.Create().Show();
            }
            else
            {
                updateTransport(this, new TransportStatusArgs(TransportStatus.Play));
            }
        }

        /// <summary>
        /// Shows either a refusal or a confirmation, worded as Undo on a MixPre and False Take on
        /// other devices.
        /// </summary>
        private void falseTakeAction()
        {
            if (TransportViewModel.TransportStatus.IsRecording())
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
                builder.SetMessage(ConnectionViewModel.DeviceInfo.IsMixPre() ? "Undo is not allowed during recording" : "False take is not allowed during recording")
                       .SetCancelable(false)
                       .SetPositiveButton("OK", delegate { });
                builder.Create().Show();
            }
            else
            {
                // Cancel is the positive button and Delete the negative one; only Delete calls
                // OnFalseTake, with take_id 0, on the AppState transport view model.
                AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
                builder.SetTitle(ConnectionViewModel.DeviceInfo.IsMixPre() ? "Undo" : "False Take")
                       .SetMessage(ConnectionViewModel.DeviceInfo.IsMixPre() ? "Delete last recording?" : "Delete last take?")
                       .SetCancelable(false)
                       .SetPositiveButton("Cancel", delegate { })
                       .SetNegativeButton("Delete", (sender, e) => { AppState.Instance.TransportViewModel.OnFalseTake(this, new FalseTakeArgs(take_id: 0)); });
                builder.Create().Show();
            }
        }

        /// <summary>
        /// Available in every connection state; calls OpenConnection with false and then shows the
        /// device list.
        /// </summary>
        private void ConnectionButtonAction(object sender, System.EventArgs e)
        {
            AppState.Instance.OpenConnection(false);
            AppState.Instance.DeviceListViewModel.ShowDeviceList();
        }

        /// <summary>
        /// Picks every transport-related image from the current status and the blink flags; it runs
        /// on each timer tick as well as on each status change.
        /// </summary>
        private void updateTransportModeImage()
        {
            // Returns quietly when the views are missing, which lets the timer and event handlers
            // call it before or after the view exists.
            if (timecodeBlockLayout == null || recordButton == null || stopButton == null) { return; }

            // These defaults make a disconnected device look stopped: stop lit, record unlit and
            // the plain timecode background.
            bool isRecording = false;
            bool isPending = false;
            bool isPlaying = false;
            bool isPaused = false;
            bool isStopped = true;

            if (IsConnected)
            {
                isRecording = TransportViewModel.TransportStatus.IsRecording();
                isPlaying = TransportViewModel.TransportStatus.IsPlaying();
                isPaused = TransportViewModel.TransportStatus.IsPaused();
                isStopped = TransportViewModel.TransportStatus.IsStopped();
                isPending = TransportViewModel.TransportStatus == TransportStatus.RecPending;
            }

            timecodeBlockLayout.Background = Context.GetDrawable(isRecording ? Resource.Drawable.bg_timecodeblock_recording : Resource.Drawable.bg_timecodeblock);

            stopButton.SetImageResource(isStopped ? Resource.Drawable.stop_on : Resource.Drawable.stop_off);

            // Example: connected and RecPending with RecordButtonRed true shows btn_rec_red; the
            // next tick flips the flag and shows btn_rec_fat, so the image alternates every 500
            // ms.
            if (isPending)
            {
                recordButton.SetImageResource(RecordButtonRed ? Resource.Drawable.btn_rec_red : Resource.Drawable.btn_rec_fat);
            }
            else
            {
                recordButton.SetImageResource(isRecording ? Resource.Drawable.btn_rec_red : Resource.Drawable.btn_rec_fat);
            }


            // In music mode the false button shows a play image, blinking from PlayButtonGreen
            // while paused and otherwise lit only while playing.
            if (userSettingsViewModel.IsInMusicMode)
            {
                if (isPaused)
                {
                    falseButton.SetImageResource(PlayButtonGreen ? Resource.Drawable.play_on : Resource.Drawable.play_off);
                }
                else
                {
                    falseButton.SetImageResource(isPlaying ? Resource.Drawable.play_on : Resource.Drawable.play_off);
                }
            }
            else
            {
                // set as greyed out if not enabled...
                ImageButtonGreyerOutter.SetImageButtonEnabled(Context, falseButton.Enabled, falseButton, Resource.Drawable.recordfalsetake_btn);
            }
        }


        /// <summary>
        /// Returns false when no connection view model is set, so callers can use it before
        /// OnCreateView and after OnDestroyView.
        /// </summary>
        private bool IsConnected
        {
            get
            {
                if (ConnectionViewModel == null)
                {
                    return false;
                }
                return ConnectionViewModel.ConnectionStatus == ConnectionStatus.Connected;
            }
        }
        /// <summary>
        /// Starts true, so UpdateTimecodeText and OnTransportControlError do nothing until
        /// something sets DisablePage to false.
        /// </summary>
        private bool _disablePage = true;
        /// <summary>
        /// Writes fixed zero text without reading any view model, so it can run while no device is
        /// connected.
        /// </summary>
        private void ResetTimeCodeText()
        {
            fileTimeLabel.Text = "00:00:00:0";
            timeCodeLabel.Text = "00:00:00:00";
        }


        /// <summary>
        /// Sets the connection icon, redraws the transport images, resets the take text editing,
        /// clears time and take text when not connected, and enables the circle button only for a
        /// connected device that is not a MixPre.
        /// </summary>
        private void OnConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            if (connectionButton == null) { return; }

            // NoDevice and Connecting show red and reset the time; Connected shows green; any
            // other status keeps the current icon.
            switch (e.ConnectionStatus)
            {
                case ConnectionStatus.NoDevice:
                    connectionButton.SetImageResource(Resource.Drawable.connection_red);
                    ResetTimeCodeText();
                    break;
                case ConnectionStatus.Connecting:
                    connectionButton.SetImageResource(Resource.Drawable.connection_red);
                    ResetTimeCodeText();
                    break;
                case ConnectionStatus.Connected:
                    connectionButton.SetImageResource(Resource.Drawable.connection_green);
                    break;
            }

            updateTransportModeImage();

            if (textFieldManager != null)
            {
                textFieldManager.CancelEditing(true);
                textFieldManager.EnableTakeTextUI(); // this will also exit edit mode, since disconnected

            }
            // Covers every status other than Connected, including those the switch leaves out.
            if (e.ConnectionStatus != ConnectionStatus.Connected)
            {
                if (textFieldManager != null)
                {
                    textFieldManager.ClearTakeTextUI(); // this will also exit edit mode, since disconnected
                }
                ResetTimeCodeText();

            }
            // Because of the short-circuit, DeviceInfo is read only when the device is connected.
            if (IsConnected == false || connectionViewModel.DeviceInfo.IsMixPre())
            {
                ImageButtonGreyerOutter.SetImageButtonEnabled(this.Context, false, circleButton, Resource.Drawable.circle_btn);

            }
            else
            {
                ImageButtonGreyerOutter.SetImageButtonEnabled(this.Context, true, circleButton, Resource.Drawable.circle_btn);
            }

        }


        /// <summary>
        /// Removes the handler from the old instance before adding it to the new one, so assigning
        /// the same instance twice still leaves a single subscription.
        /// </summary>
        public WingmanX.ViewModels.ITimecodeViewModel TimecodeViewModel
        {
            get
            {
                return _timecodeViewModel;
            }
            set
            {
                if (this._timecodeViewModel != null)
                {
                    this._timecodeViewModel.TimecodeChanged -= this.OnUpdateTC;
                }
                this._timecodeViewModel = value;
                if (this._timecodeViewModel != null)
                {
                    this._timecodeViewModel.TimecodeChanged += this.OnUpdateTC;
                }
            }
        }
        /// <summary>
        /// The setter is private and links the fragment both ways: presses go out through
        /// updateTransport to OnSetTransport, while errors and status changes come back to this
        /// fragment's handlers.
        /// </summary>
        public WingmanX.ViewModels.ITransportViewModel TransportViewModel
        {
            get { return transportViewModel; }
            private set
            {
                if (this.transportViewModel != null)
                {
                    this.updateTransport -= this.transportViewModel.OnSetTransport;
                    this.transportViewModel.TransportControlError -= this.OnTransportControlError;
                    this.transportViewModel.TransportChanged -= this.OnTransportChanged;
                }
                this.transportViewModel = value;
                if (this.transportViewModel != null)
                {
                    this.updateTransport += this.transportViewModel.OnSetTransport;
                    this.transportViewModel.TransportControlError += this.OnTransportControlError;
                    this.transportViewModel.TransportChanged += this.OnTransportChanged;
                }
            }
        }
        /// <summary>
        /// Links frame-rate and feature-mode changes to the handlers that refresh the frame-rate
        /// label and the mode-dependent layout.
        /// </summary>
        public WingmanX.ViewModels.IUserSettingsViewModel UserSettingsViewModel
        {
            get { return userSettingsViewModel; }
            set
            {
                if (this.userSettingsViewModel != null)
                {
                    this.userSettingsViewModel.TimecodeFrameRateChanged -= this.OnFrameRateChanges;
                    this.userSettingsViewModel.FeatureModeChanged -= this.OnFeatureModeChanged;
                }
                this.userSettingsViewModel = value;
                if (this.userSettingsViewModel != null)
                {
                    this.userSettingsViewModel.TimecodeFrameRateChanged += this.OnFrameRateChanges;
                    this.userSettingsViewModel.FeatureModeChanged += this.OnFeatureModeChanged;
                }
            }
        }
        /// <summary>
        /// Connection status changes drive the icon, the time reset and the take text clearing in
        /// OnConnectionStatusChanged.
        /// </summary>
        public WingmanX.ViewModels.IConnectionViewModel ConnectionViewModel
        {
            get { return connectionViewModel; }
            set
            {
                if (this.connectionViewModel != null)
                {
                    this.connectionViewModel.ConnectionStatusChanged -= this.OnConnectionStatusChanged;
                }
                this.connectionViewModel = value;
                if (this.connectionViewModel != null)
                {
                    this.connectionViewModel.ConnectionStatusChanged += this.OnConnectionStatusChanged;
                }
            }
        }

        /// <summary>
        /// Subscribes to nothing; it only passes the new value on to the text manager when one
        /// exists.
        /// </summary>
        public WingmanX.ViewModels.ITakeListViewModel TakeListViewModel
        {
            get { return this._takeListViewModel; }
            set
            {
                this._takeListViewModel = value;
                if (this.textFieldManager != null)
                {
                    this.textFieldManager.TakeListViewModel = value;
                }
            }
        }
        //=====================================
        // IDrawingDisableable implementation


        public bool DisablePage
        {
            get
            {
                return _disablePage;
            }
            // If the meters block has not been found yet, OnCreateView copies this value into it
            // later.
            set
            {
                _disablePage = value; // Class Disable Flag

                if (metersBlock == null) { return; }
                metersBlock.DisablePage = value;
            }
        }
        //==============================================



        LinearLayout background = null;

        TextView fileTimeLabel = null;
        WingmanX.Droid.HelperViews.AutoResizeTextView timeCodeLabel = null;
        TextView frameRateLabel = null;

        ImageButton recordButton = null;
        ImageButton stopButton = null;
        ImageButton circleButton = null;
        ImageButton falseButton  = null;
        ImageButton connectionButton = null;

        ViewGroup timecodeBlockLayout = null;

        /// <summary>
        /// Set in OnCreateView and used in OnDestroyView without a null check, so it must exist
        /// whenever the view does.
        /// </summary>
        Meters.MetersBlock metersBlock = null;


        // tablet only things
        private WingmanX.Droid.Utilities.TransportTextSaver textFieldManager = null;
        /// <summary>
        /// Handed to TransportTextSaver on every device.
        /// </summary>
        TextView currentFileName = null;

        HelperViews.UnfocusableEditText currentSceneField = null;
        TextView currentSceneLabel = null;
        HelperViews.UnfocusableEditText currentTakeField = null;
        TextView currentTakeLabel = null;
        HelperViews.UnfocusableEditText currentNotesField = null;
        TextView currentNotesLabel = null;

        HelperViews.UnfocusableEditText nextSceneField = null;
        TextView nextSceneLabel = null;
        HelperViews.UnfocusableEditText nextTakeField = null;
        TextView nextTakeLabel= null;
        HelperViews.UnfocusableEditText nextNotesField= null;
        TextView nextNotesLabel= null;

        TextView currentLabel = null;
        TextView nextLabel = null;


        //ViewModel
        private WingmanX.ViewModels.ITimecodeViewModel _timecodeViewModel = null;
        /// <summary>
        /// Read straight from the field by recordButtonAction and updated only through the
        /// TransportViewModel property.
        /// </summary>
        private WingmanX.ViewModels.ITransportViewModel transportViewModel = null;

        private WingmanX.ViewModels.IUserSettingsViewModel userSettingsViewModel = null;
        private WingmanX.ViewModels.IConnectionViewModel connectionViewModel = null;
        private WingmanX.ViewModels.ITakeListViewModel _takeListViewModel = null;
    }
}
