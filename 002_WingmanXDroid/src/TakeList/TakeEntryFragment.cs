/*
 * Shows and edits the details of one take, identified by a numeric handle: filename, scene, take
 * number, notes, circled flag and per-track names. OnCreateView builds the table rows in code,
 * then updateTakeTable fills them from the take list view model. UpdateTakeInfo refreshes a single
 * field when that view model reports a parameter change, and SetStateOfTextFields decides which
 * fields are editable from connection, recording and take type. Edits come back through per-row
 * callbacks that write onto the Take fetched by the current handle. View models are taken from
 * AppState by connectViewModels, hooked to events in their property setters, and dropped in
 * OnPause.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using WingmanX.Droid.HelperViews;
using WingmanX.Droid.Utilities;
using WingmanX.Models;
using WingmanX.Models.CLink.Packets;
using WingmanX.Models.TakeList;
using WingmanX.ViewModels;

namespace WingmanX.Droid.TakeList
{

    public class TakeEntryFragment : Android.Support.V4.App.Fragment
    {

        /******* Private stuff ************/
        internal TableLayout takeTable;
        /// <summary>
        /// Handle of the take on display; it is the lookup key for every edit callback and for
        /// filtering parameter-change events, and it survives recreation through the saved instance
        /// state.
        /// </summary>
        private uint currentlySelectedTakeHandle;
        /// <summary>
        /// Spacer and TRACKS header are hidden together when there is no take or the take is an
        /// MP3.
        /// </summary>
        private View spacer;
        private TakeTableHeader tracksSeparator;

        /// <summary>
        /// Assigned through the properties below, whose setters attach or detach event handlers;
        /// connectViewModels fills them only while they are null.
        /// </summary>
        private IConnectionViewModel connectionViewModel;
        private ITransportViewModel transportViewModel;
        private ITakeListViewModel takeListViewModel;

        /// <summary>
        /// Android recreates fragments through the parameterless constructor, so a handle passed
        /// here is lost on recreation unless it is restored from the bundle in OnCreateView.
        /// </summary>
        public TakeEntryFragment(uint handle): this()
        {
            currentlySelectedTakeHandle = handle;
        }

        public TakeEntryFragment()
        {

        }


        /******** MtA public Functions **************/
        public override void OnPause()
        {
            base.OnPause();
            // Nulling the view models through their setters unsubscribes the event handlers, so
            // the paused fragment stops reacting to take and transport events.
            disconnectViewModels();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Reattaches from AppState; only view models that are null are replaced.
            connectViewModels();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // The uint is stored as an int; with the matching cast back in OnCreateView the bit
            // pattern round-trips under default unchecked conversion, so handles above
            // int.MaxValue come back as the same uint.
            outState.PutInt("takeHandle", (int)currentlySelectedTakeHandle);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // A saved handle overrides one given to the constructor; this only happens when the
            // fragment is being restored.
            if (savedInstanceState != null)
            {
                currentlySelectedTakeHandle = (uint)savedInstanceState.GetInt("takeHandle");
            }

            //Inflate our view
            View view = inflater.Inflate(Resource.Layout.take_entry_fragment, container, false);
            // View models must be in place before updateTakeTable and SetStateOfTextFields run at
            // the end of this method.
            connectViewModels();
            // Width 1 with weight 0.62 lets the parent LinearLayout split its width by weight;
            // TakeListFragment uses 0.38 for its side.
            LinearLayout.LayoutParams entryLayoutParams = new LinearLayout.LayoutParams(1, ViewGroup.LayoutParams.MatchParent)
            {
                Weight = 0.62f
            };
            view.LayoutParameters = entryLayoutParams;

            takeTable = view.FindViewById<TableLayout>(Resource.Id.take_entry_table);
            takeTable.SetBackgroundColor(DroidApp.dimLight);
            // Column 1 holds the value views, so it stretches to take the row width left after the
            // labels.
            takeTable.SetColumnStretchable(1, true);


            // Shared by every data row: full width, wrapped height, 1-pixel margins on the sides
            // and bottom so the table background shows between rows.
            TableLayout.LayoutParams paramsExample = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            paramsExample.SetMargins(1, 0, 1, 1);

            //Color bar
            View bar = new View(Context);
            bar.SetBackgroundColor(DroidApp.darkPrimary);
            TableLayout.LayoutParams barParams = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 40);
            barParams.SetMargins(1, 1, 1, 1);
            takeTable.AddView(bar, barParams);

            //Filename
            DisabledTakeRow filenameRow = new DisabledTakeRow(Context, "Filename:");
            // The row's own tag is not used for lookups here; the filename text view inside it
            // carries the "Filename:" tag that updateTakeTable searches for.
            filenameRow.Tag = "takeName";
            barParams.SetMargins(1, 1, 1, 1);
            takeTable.AddView(filenameRow, paramsExample);

            //Scene number
            TakeRow row = new TakeRow(Context, "Scene:", -1, sceneEdited, new IInputFilter[] {
                new InputFilterLengthFilter(TakeListHelper.TakeSceneCharLimit),
                new SceneNameFilter()
            });
            // Index -1 marks a non-track field, and sceneEdited ignores the index. Scene length is
            // capped by TakeListHelper.TakeSceneCharLimit and characters are limited by
            // SceneNameFilter.
            row.Tag = "takeScene";
            takeTable.AddView(row, paramsExample);

            //Take number
            row = new TakeRow(Context, "Take:", -1, numberEdited, new IInputFilter[] {
                new InputFilterLengthFilter(5),
                new TakeNumberFilter()
            });
            // At most five characters; whether the number is in range is checked only after
            // editing, in numberEdited.
            row.Tag = "takeNumber";
            takeTable.AddView(row, paramsExample);

            //Take note
            row = new TakeRow(Context, "Notes:", -1, notesEdited, new IInputFilter[] {
                new InputFilterLengthFilter(200),
                new TakeNotesFilter()
            });
            // Notes allow up to 200 characters that pass TakeNotesFilter.
            row.Tag = "takeNotes";

            takeTable.AddView(row, paramsExample);

            //Circle take
            TakeCircleSwitch circleRow = new TakeCircleSwitch(Context, "Circled:", circledEdited);
            // Found again by the "takeCircle" tag in updateTakeTable, UpdateTakeInfo and
            // SetStateOfTextFields.
            circleRow.Tag = "takeCircle";
            takeTable.AddView(circleRow, paramsExample);


            spacer = new View(Context);
            spacer.SetBackgroundColor(DroidApp.darkPrimary);
            TableLayout.LayoutParams spacerParams = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 20);
            spacerParams.SetMargins(1, 0, 1, 0);
            takeTable.AddView(spacer, spacerParams);

            tracksSeparator = new TakeTableHeader(Context, "TRACKS");
            tracksSeparator.SetBackgroundColor(DroidApp.darkPrimary);
            takeTable.AddView(tracksSeparator, paramsExample);

            TakeListViewModel.TakeList.NextTake().MaxNumberTracks();

            // One row per possible track, labelled from TakeListHelper.TrackNames[t]; the index t
            // is handed back to trackEdited so an edit lands in TrackNames[t]. Which of these rows
            // are visible is decided later by updateRecordTracks.
            for (int t = 0; t < Take.MaxTracks; t++)
            {
                row = new TakeRow(Context, TakeListHelper.TrackNames[t], t, trackEdited, new IInputFilter[]{
                    new InputFilterLengthFilter(12),
                    new TrackNameFilter()
                });
                takeTable.AddView(row, paramsExample);
            }

            // Fields are filled first and their enabled state set afterwards, since
            // SetStateOfTextFields reads the take chosen by the handle.
            updateTakeTable(currentlySelectedTakeHandle);
            SetStateOfTextFields();
            view.RequestFocus();
            return view;
        }

        /// <summary>
        /// Switches the display to the take with this handle and repaints every field. While
        /// disconnected the take is treated as missing: all text fields are blanked, the circle
        /// switch, spacer and header are hidden, and updateRecordTracks hides every track row.
        /// </summary>
        public void updateTakeTable(UInt32 handle)
        {
            connectViewModels();
            currentlySelectedTakeHandle = handle;
            Take take = TakeListViewModel?.TakeList?.GetTakeByHandle(handle);
            if (!isConncted)
            {
                take = null;
            }
            // Value views are found by their label text used as tag, and the circle switch by
            // "takeCircle".
            TextView tempTextView = (TextView)takeTable.FindViewWithTag("Filename:");
            UnfocusableEditText sceneTakeEditText = (UnfocusableEditText)takeTable.FindViewWithTag("Scene:");
            UnfocusableEditText takeTakeEditText = (UnfocusableEditText)takeTable.FindViewWithTag("Take:");
            UnfocusableEditText takeNotesEdit = (UnfocusableEditText)takeTable.FindViewWithTag("Notes:");
            TakeCircleSwitch tempCirc = (TakeCircleSwitch)takeTable.FindViewWithTag("takeCircle");


            if (take == null)
            {
                tempTextView.Text = string.Empty;
                sceneTakeEditText.Text = string.Empty;
                takeTakeEditText.Text = string.Empty;
                takeNotesEdit.Text = string.Empty;
            }
            else
            {
                tempTextView.Text = take.Filename;
                sceneTakeEditText.Text = take.Scene;
                takeTakeEditText.Text = take.TakeNumber;
                takeNotesEdit.Text = take.Notes;
            }

            // Circling is offered only for an existing, non-MP3 take that is not the next take, on
            // a device that is not a MixPre.
            if (take == null || take.IsMP3 || take.IsNextTake || isMixPre)
            {
                tempCirc.Visibility = ViewStates.Gone;
            }
            else
            {
                tempCirc.IsCircled = take.Circled;
                tempCirc.Visibility = ViewStates.Visible;
            }

            if (take == null || take.IsMP3)
            {
                spacer.Visibility = ViewStates.Gone;
                tracksSeparator.Visibility = ViewStates.Gone;
            }
            else
            {
                spacer.Visibility = ViewStates.Visible;
                tracksSeparator.Visibility = ViewStates.Visible;
            }

            // Track rows are shown or hidden before names are written, and enablement is evaluated
            // last so it sees the new handle.
            updateRecordTracks(take);
            updateTrackNames(take);
            SetStateOfTextFields();
        }

        /**************** Private Stuff ***********************/
        void UpdateTakeInfo(TakeParameterChangeArgs args, UInt32 handle)
        {
            // Applies one parameter change to the matching view instead of rebuilding the table.
            // It returns early when the view is not built yet, when the change belongs to another
            // take, or when the take no longer exists.
            connectViewModels();
            currentlySelectedTakeHandle = handle;
            if (takeTable == null)
            {
                return;
            }

            if (args.takeHandle != currentlySelectedTakeHandle)
            {
                return;
            }

            Take take = TakeListViewModel.TakeList.GetTakeByHandle(args.takeHandle);
            if (take == null)
            {
                return;
            }

            switch (args.takeParameter)
            {
                case CLTakeParameter.FileName:
                    {
                        TextView tv = (TextView)takeTable.FindViewWithTag("Filename:");
                        tv.Text = take.Filename;
                        break;
                    }

                case CLTakeParameter.TakeNumber:
                    {
                        UnfocusableEditText edit = (UnfocusableEditText)takeTable.FindViewWithTag("Take:");
                        edit.Text = take.TakeNumber;
                        break;
                    }

                case CLTakeParameter.SceneName:
                    {
                        UnfocusableEditText edit = (UnfocusableEditText)takeTable.FindViewWithTag("Scene:");
                        edit.Text = take.Scene;
                        break;
                    }

                case CLTakeParameter.Notes:
                    {
                        UnfocusableEditText edit = (UnfocusableEditText)takeTable.FindViewWithTag("Notes:");
                        edit.Text = take.Notes;
                        break;
                    }

                // The playback track bitmap decides which track rows are visible, so all of them
                // are recomputed.
                case CLTakeParameter.PlaybackTrackBitmap:
                    {
                        updateRecordTracks(take);
                        break;
                    }

                case CLTakeParameter.CircleTake:
                    {
                        TakeCircleSwitch tc = (TakeCircleSwitch)takeTable.FindViewWithTag("takeCircle");
                        tc.IsCircled = take.Circled;
                        break;
                    }

                case CLTakeParameter.TrackName:
                    {
                        // The event carries the device-side track index; it is converted to the
                        // local index that keys both TrackNames and the row tags.
                        int index = take.TrackNames.GetTrackIndexFromCLinkIndex(args.trackNameCLinkIndex);
                        UnfocusableEditText edit = (UnfocusableEditText)takeTable.FindViewWithTag(TakeListHelper.TrackNames[index]);
                        // A field that cannot be found is skipped rather than treated as an error.
                        if (edit != null)
                        {
                            edit.Text = take.TrackNames[index];
                        }
                        break;
                    }

            }

            // A change can alter whether fields should be editable, so enablement is re-evaluated
            // after every handled parameter.
            SetStateOfTextFields();
        }


        /// <summary>
        /// Handler for TakeParameterChanged, attached by the TakeListViewModel setter; it drops
        /// events that arrive before the view exists or that concern another take.
        /// </summary>
        private void takeParameterChanged(object sender, TakeParameterChangeArgs e)
        {
            if (takeTable == null)
            {
                return;
            }

            if (e.takeHandle == currentlySelectedTakeHandle)
            {
                UpdateTakeInfo(e, currentlySelectedTakeHandle);
            }
        }

        /// <summary>
        /// Handler for TransportChanged: starting or stopping a recording changes which fields may
        /// be edited.
        /// </summary>
        private void onTransportStatusChanged(object sender, EventArgs e)
        {
            if (takeTable == null)
            {
                return;
            }

            SetStateOfTextFields();
        }

        /// <summary>
        /// Shows track row t only when bit t of a record bitmap is set. For a next take the bitmap
        /// depends on the device: MixPre6 gives 49407, which sets bits 0-7 and 14-15, and MixPre10T
        /// gives 65535, which sets bits 0-15. Any other product leaves it at 0 and hides every row.
        /// No take or an MP3 also gives 0. A disconnected next take returns without changing
        /// visibility.
        /// </summary>
        private void updateRecordTracks(Take take)
        {
            int recordTrackBitmap = 0;
            if (take == null || take.IsMP3)
            {
                recordTrackBitmap = 0;
            }
            else if (take.IsNextTake)
            {
                if (!isConncted || ConnectionViewModel.DeviceInfo == null)
                {
                    return;
                } 
                switch (ConnectionViewModel.DeviceInfo.ProductID)
                {
                    case ProductID.MixPre6:
                    {
                        recordTrackBitmap = 49407;  //  1100000011111111
                        break;
                    }

                    case ProductID.MixPre10T:
                    {
                        recordTrackBitmap = 65535;
                        break;
                    }
                }
            }
            else
            {
                recordTrackBitmap = take.PlaybackTrackBitmap;
            }

            for (int t = 0; t < Take.MaxTracks; t++)
            {
                // Track rows are tagged with their track name plus "row"; the loop stops at the
                // first row it cannot find.
                TakeRow row = (TakeRow)takeTable.FindViewWithTag(TakeListHelper.TrackNames[t] + "row");
                if (row == null)
                {
                    break;
                }

                // (int)Math.Pow(2, t) is the single-bit mask for track t; for t = 3 it is 8, so
                // track 3 shows when the bitmap has the 8 bit set.
                if ((recordTrackBitmap & (int)Math.Pow(2, t)) != 0)
                {
                    row.Visibility = ViewStates.Visible;
                }
                else
                {
                    row.Visibility = ViewStates.Gone;
                }
            }
        }


        /// <summary>
        /// Copies every track name into its field. With no take it returns and leaves the old text,
        /// but in that case updateRecordTracks has already hidden all track rows.
        /// </summary>
        private void updateTrackNames(Take take)
        {
            if (take == null)
            {
                return;
            }

            for (int t = 0; t < Take.MaxTracks; t++)
            {
                UnfocusableEditText edit = (UnfocusableEditText)takeTable.FindViewWithTag(TakeListHelper.TrackNames[t]);

                edit.Text = take.TrackNames[t];
                // Clearing focus after the programmatic fill leaves no track field focused.
                edit.ClearFocus();
            }
        }


        /// <summary>
        /// Each edit callback re-fetches the take by the current handle and does nothing when the
        /// view model, list or take is missing.
        /// </summary>
        private void sceneEdited(string scene, int index)
        {
            if (TakeListViewModel?.TakeList?.GetTakeByHandle(currentlySelectedTakeHandle) == null)
            {
                return;
            }
            TakeListViewModel.TakeList.GetTakeByHandle(currentlySelectedTakeHandle).Scene = scene;
        }

        private void notesEdited(string notes, int index)
        {
            if (TakeListViewModel?.TakeList?.GetTakeByHandle(currentlySelectedTakeHandle) == null)
            {
                return;
            }
            TakeListViewModel.TakeList.GetTakeByHandle(currentlySelectedTakeHandle).Notes = notes;
        }

        /// <summary>
        /// Rejects an out-of-range take number by putting the stored number back into the field;
        /// only an accepted number is written to the take.
        /// </summary>
        private void numberEdited(string number, int index)
        {
            if (TakeListViewModel?.TakeList?.GetTakeByHandle(currentlySelectedTakeHandle) == null)
            {
                return;
            }

            Take take = TakeListViewModel.TakeList.GetTakeByHandle(currentlySelectedTakeHandle);
            if (!TakeNumberFilter.TakeNumberInRange(number, Activity))
            {
                UnfocusableEditText takeTakeEditText = (UnfocusableEditText)takeTable.FindViewWithTag("Take:");
                takeTakeEditText.Text = take.TakeNumber;
                return;
            }

            take.TakeNumber = number;
        }

        /// <summary>
        /// The index is the track position the row was built with.
        /// </summary>
        private void trackEdited(string name, int index)
        {
            if (TakeListViewModel?.TakeList?.GetTakeByHandle(currentlySelectedTakeHandle) == null)
            {
                return;
            }
            TakeListViewModel.TakeList.GetTakeByHandle(currentlySelectedTakeHandle).TrackNames[index] = name;
        }

        private void circledEdited(bool value)
        {
            if (TakeListViewModel?.TakeList?.GetTakeByHandle(currentlySelectedTakeHandle) == null)
            {
                return;
            }
            TakeListViewModel.TakeList.GetTakeByHandle(currentlySelectedTakeHandle).Circled = value;
        }
        /// <summary>
        /// Decides which fields may be edited. For the next take, scene and take number are
        /// editable only while connected and not recording. For the take the list reports as
        /// current, they are editable when connected and the take is not an MP3. For any other take
        /// they stay enabled. Outside the next-take case the circle switch is shown when connected,
        /// on a non-MixPre device and for a take that is not the next take, and it is enabled only
        /// when not recording as well.
        /// </summary>
        private void SetStateOfTextFields()
        {
            connectViewModels();
            // Being connected here also requires a take list view model.
            bool connected = isConncted && TakeListViewModel != null;
            bool recording = TransportViewModel != null && TransportViewModel.TransportStatus.IsRecording();
            Take take = TakeListViewModel?.TakeList?.GetTakeByHandle(currentlySelectedTakeHandle);

            UnfocusableEditText takeSceneEditText = (UnfocusableEditText)takeTable.FindViewWithTag("Scene:");
            UnfocusableEditText takeTakeEditText = (UnfocusableEditText)takeTable.FindViewWithTag("Take:");
            // Each edit field sits directly in its TakeRow, so its parent is the row to gray out.
            if (take != null && take.IsNextTake)
            {
                ((TakeRow)takeSceneEditText.Parent).DisableAndGrayOut(!connected || recording);
                ((TakeRow)takeTakeEditText.Parent).DisableAndGrayOut(!connected || recording);
            }
            else
            {
                TakeCircleSwitch tempCirc = (TakeCircleSwitch)takeTable.FindViewWithTag("takeCircle");

                Take currentTake = null;
                if (TakeListViewModel != null && TakeListViewModel.TakeList != null)
                {
                    currentTake = TakeListViewModel?.TakeList?.CurrentTake();
                }


                if (take != null && take.TakeHandle == currentTake.TakeHandle)
                {
                    connected = connected && !currentTake.IsMP3;
                    ((TakeRow)takeSceneEditText.Parent).DisableAndGrayOut(!connected);
                    ((TakeRow)takeTakeEditText.Parent).DisableAndGrayOut(!connected);
                    tempCirc.Visibility = connected && !isMixPre && !take.IsNextTake ? ViewStates.Visible : ViewStates.Gone;
                    tempCirc.EnableSwitch(connected && !recording);
                }
                else if (take != null)
                {
                    ((TakeRow)takeSceneEditText.Parent).DisableAndGrayOut(false);
                    ((TakeRow)takeTakeEditText.Parent).DisableAndGrayOut(false);
                    tempCirc.Visibility = connected && !isMixPre && !take.IsNextTake ? ViewStates.Visible : ViewStates.Gone;
                    tempCirc.EnableSwitch(connected && !recording);
                }

            }
        }

        /// <summary>
        /// True only when a device is known and reports itself as a MixPre.
        /// </summary>
        private bool isMixPre
        {
            get
            {
                return connectionViewModel != null &&
                       connectionViewModel.DeviceInfo != null &&
                       connectionViewModel.DeviceInfo.IsMixPre();
            }
        }

        /// <summary>
        /// Connected means a connection view model is present and reports
        /// ConnectionStatus.Connected.
        /// </summary>
        private bool isConncted
        {
            get
            {
                return connectionViewModel != null &&
                       connectionViewModel.ConnectionStatus == ConnectionStatus.Connected;
            }
        }

        /// <summary>
        /// Plain storage; unlike the other two view models it has no events to hook.
        /// </summary>
        public IConnectionViewModel ConnectionViewModel
        {
            get
            {
                return connectionViewModel;
            }

            set
            {
                connectionViewModel = value;
            }
        }

        public ITransportViewModel TransportViewModel
        {
            get
            {
                return transportViewModel;
            }

            // Detaches from the old instance before attaching to the new one, so reassigning the
            // same instance leaves exactly one handler, and assigning null only detaches.
            set
            {
                if (transportViewModel != null)
                {
                    transportViewModel.TransportChanged -= onTransportStatusChanged;
                }
                transportViewModel = value;

                if (transportViewModel != null)
                {
                    transportViewModel.TransportChanged += onTransportStatusChanged;
                }
            }
        }

        public ITakeListViewModel TakeListViewModel
        {
            get
            {
                return takeListViewModel;
            }

            // Same detach-then-attach pattern as TransportViewModel, here for
            // TakeParameterChanged.
            set
            {
                if (takeListViewModel != null)
                {
                    takeListViewModel.TakeParameterChanged -= takeParameterChanged;
                }

                takeListViewModel = value;

                if (takeListViewModel != null)
                {
                    takeListViewModel.TakeParameterChanged += takeParameterChanged;
                }
            }
        }

        /// <summary>
        /// Fills only view models that are null, so calling it from many entry points does not
        /// re-subscribe handlers.
        /// </summary>
        void connectViewModels()
        {
            if (TakeListViewModel == null)
            {
                TakeListViewModel = AppState.Instance.TakeListViewModel;
            }

            if (TransportViewModel == null)
            {
                TransportViewModel = AppState.Instance.TransportViewModel;
            }

            if (ConnectionViewModel == null)
            {
                ConnectionViewModel = AppState.Instance.ConnectionViewModel;
            }
        }

        /// <summary>
        /// Each null assignment runs a setter, which removes this fragment's handlers from the old
        /// view model.
        /// </summary>
        void disconnectViewModels()
        {
            TakeListViewModel = null;
            TransportViewModel = null;
            ConnectionViewModel = null;
        }

    }
}
