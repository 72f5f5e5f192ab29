/*
 * Keeps six editable take fields (scene, take number and notes for the current take and for the
 * next take) and a file-name label in step with a take list view model. Edits go from the fields
 * into the Take objects when the keyboard's Done action fires or when a field loses focus. Changes
 * raised by the view model go back into the field text. The shared flag saveWhenFocusChanges
 * decides whether losing focus commits the typed text or reverts it, and the enabled state of the
 * fields depends on the connection, on recording status and on whether the current take is MP3.
 * The input filter classes below restrict which characters each kind of field accepts.
 */
using System;
using System.Linq;

using WingmanX.Models;
using WingmanX.Models.CLink.Packets;
using WingmanX.Models.TakeList;
using WingmanX.Models.Transport;
using WingmanX.ViewModels;
using WingmanX.Droid.HelperViews;
using WingmanX.Droid.TakeList;
using static WingmanX.Droid.Utilities.DisplayUtils;

using Android.App;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

// Warning: This is tightly coupled to the activity lifecycle.
// It is assumed that it will be instantiated after OnCreateView is called
// and will be destroyed once MonitorActivity is destroyed. If this is
// used elsewhere, it will need to be modified.

namespace WingmanX.Droid.Utilities
{
    public class TransportTextSaver
    {
        /// <summary>
        /// Used only as the owner of the alert dialog that TakeNumberInRange shows.
        /// </summary>
        private Activity ParentActivity;

        private TextView currentFileName;
        private UnfocusableEditText currentSceneField;
        private UnfocusableEditText currentTakeField;
        private UnfocusableEditText currentNotesField;
        private UnfocusableEditText nextSceneField;
        private UnfocusableEditText nextTakeField;
        private UnfocusableEditText nextNotesField;

        /// <summary>
        /// True only when all six edit fields were supplied. Every method that touches them checks
        /// this first, so a layout lacking any one of them gets no handlers, filters or text
        /// updates, while the file-name label is still handled on its own.
        /// </summary>
        public bool ValidTakeFields
        {
            get
            {
                return currentSceneField != null && currentTakeField != null && currentNotesField != null &&
                       nextSceneField != null && nextTakeField != null && nextNotesField != null;
            }
        }

        /// <summary>
        /// When a field loses focus, true commits its text through OnEditorAction and false
        /// refreshes the fields from the takes through UpdateTakeTextUI. It is set true whenever a
        /// field gains focus, and false once Done has been handled or back was pressed.
        /// </summary>
        private bool saveWhenFocusChanges = true;

        /// <summary>
        /// Any argument may be null; handlers and filters are attached only when all six edit
        /// fields are present, while the label is styled whenever it exists.
        /// </summary>
        public TransportTextSaver(Activity Activity, TextView CurrentFileName, UnfocusableEditText CurrentSceneField, UnfocusableEditText CurrentTakeField, UnfocusableEditText CurrentNotesField, UnfocusableEditText NextSceneField, UnfocusableEditText NextTakeField, UnfocusableEditText NextNotesField)
        {
            this.ParentActivity     = Activity;
            this.currentSceneField  = CurrentSceneField;
            this.currentTakeField   = CurrentTakeField;
            this.currentNotesField  = CurrentNotesField;
            this.nextSceneField     = NextSceneField;
            this.nextTakeField      = NextTakeField;
            this.nextNotesField     = NextNotesField;
            this.currentFileName    = CurrentFileName;

            if (currentFileName != null)
            {
                currentFileName.SetTypeface(DisplayUtils.HelveticaBold, TypefaceStyle.Bold);
            }

            if (ValidTakeFields)
            {
                //Set the event handlers for text editor done presses
                this.currentSceneField.EditorAction += OnEditorAction;
                this.currentTakeField.EditorAction  += OnEditorAction;
                this.currentNotesField.EditorAction += OnEditorAction;
                this.nextSceneField.EditorAction    += OnEditorAction;
                this.nextTakeField.EditorAction     += OnEditorAction;
                this.nextNotesField.EditorAction    += OnEditorAction;

                // Set out handlers for onFocus Lost
                this.currentSceneField.FocusChange += OnTextFieldFocusChange;
                this.currentTakeField.FocusChange  += OnTextFieldFocusChange;
                this.currentNotesField.FocusChange += OnTextFieldFocusChange;
                this.nextSceneField.FocusChange    += OnTextFieldFocusChange;
                this.nextTakeField.FocusChange     += OnTextFieldFocusChange;
                this.nextNotesField.FocusChange    += OnTextFieldFocusChange;

                //Set the even handler for back presses
                this.currentSceneField.BackClickedCallback = OnBackClickedWhileTextFieldFocused;
                this.currentTakeField.BackClickedCallback  += OnBackClickedWhileTextFieldFocused;
                this.currentNotesField.BackClickedCallback += OnBackClickedWhileTextFieldFocused;
                this.nextSceneField.BackClickedCallback    += OnBackClickedWhileTextFieldFocused;
                this.nextTakeField.BackClickedCallback     += OnBackClickedWhileTextFieldFocused;
                this.nextNotesField.BackClickedCallback    += OnBackClickedWhileTextFieldFocused;

                //Set out TextInputFilters to fix the length of the take fields
                CurrentSceneField.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(TakeListHelper.TakeSceneCharLimit), new SceneNameFilter() });
                CurrentTakeField.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(5), new TakeNumberFilter() });
                CurrentNotesField.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(200), new TakeNotesFilter() });
                NextSceneField.SetFilters(  new IInputFilter[] { new InputFilterLengthFilter(TakeListHelper.TakeSceneCharLimit), new SceneNameFilter() });
                NextTakeField.SetFilters(   new IInputFilter[] { new InputFilterLengthFilter(5), new TakeNumberFilter() });
                NextNotesField.SetFilters(  new IInputFilter[] { new InputFilterLengthFilter(200), new TakeNotesFilter() });
            }
        }

        /// <summary>
        /// Clearing focus from whichever field holds it raises its FocusChange event with HasFocus
        /// false, which runs OnTextFieldFocusChange. What that event does depends on
        /// saveWhenFocusChanges at that moment.
        /// </summary>
        public void CancelEditing(bool wtfisthisfor)
        {
            if (ValidTakeFields)
            {
                currentSceneField.ClearFocus();
                currentTakeField.ClearFocus();
                currentNotesField.ClearFocus();
                nextSceneField.ClearFocus();
                nextTakeField.ClearFocus();
                nextNotesField.ClearFocus();
            }
        }

        /// <summary>
        /// Commits the text of the field that raised the event into the matching Take. It is also
        /// called with a synthesised Done event when a field loses focus.
        /// </summary>
        private void OnEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Only Done commits; any other IME action returns at once and leaves the flag
            // unchanged.
            if (e.ActionId != ImeAction.Done) return;
            // The flag is cleared before CancelEditing runs, so the focus loss it triggers
            // refreshes the fields instead of calling back into this method a second time.
            saveWhenFocusChanges = false;
            // Either take is null when there is no view model, no list, or no such take; that half
            // is then skipped.
            Take nextTake    = TakeListViewModel?.TakeList?.NextTake();
            Take currentTake = TakeListViewModel?.TakeList?.CurrentTake();


            // The sender is compared against each field by reference, so at most one property of
            // one take is written per call.
            if (currentTake != null)
            {
                if      (sender == currentSceneField) { currentTake.Scene = currentSceneField.Text; }
                else if (sender == currentTakeField)
                {
                    // Example: "40000" fails, so a dialog appears and the field is restored to the
                    // take's stored number. "12" is stored as the text "12", and an empty field
                    // passes and is stored as an empty string.
                    if (TakeNumberFilter.TakeNumberInRange(currentTakeField.Text, ParentActivity))
                    {
                        currentTake.TakeNumber = currentTakeField.Text;
                    }
                    else
                    {
                        currentTakeField.Text = currentTake.TakeNumber;
                    }
                }
                else if (sender == currentNotesField) { currentTake.Notes = currentNotesField.Text; }
            }
            if (nextTake != null)
            {
                if      (sender == nextSceneField) { nextTake.Scene = nextSceneField.Text; }
                else if (sender == nextTakeField)
                {
                    if (TakeNumberFilter.TakeNumberInRange(nextTakeField.Text, ParentActivity))
                    {
                        nextTake.TakeNumber = nextTakeField.Text;
                    }
                    else
                    {
                        nextTakeField.Text = nextTake.TakeNumber;
                    }
                }
                else if (sender == nextNotesField) { nextTake.Notes = nextNotesField.Text; }
            }            

            // Ending the edit by clearing focus means the resulting focus-loss event, with the
            // flag now false, rewrites the fields from the takes, so they show what was actually
            // stored.
            CancelEditing(true);
        }

        /// <summary>
        /// Gaining focus re-arms saving. Losing focus either commits like Done or, after Done or
        /// back, refreshes the fields from the takes.
        /// </summary>
        private void OnTextFieldFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                this.saveWhenFocusChanges = true;
                return;
            }
            if (saveWhenFocusChanges)
            {
                // The synthesised Done event makes tapping away from a field save its text just as
                // pressing Done would.
                OnEditorAction(sender, new TextView.EditorActionEventArgs(false, ImeAction.Done, null));
            }
            else
            {
                // Reached after Done or back already ran, so any uncommitted text, for example
                // after a back press, is replaced by the take's stored values.
                UpdateTakeTextUI();
            }
        }

        /// <summary>
        /// A back press while a field is focused marks the coming focus loss as a cancel, so the
        /// typed text is reverted rather than saved.
        /// </summary>
        private void OnBackClickedWhileTextFieldFocused()
        {
            this.saveWhenFocusChanges = false;
        }

        /// <summary>
        /// Applies a single-parameter change from the view model, matching the event's take handle
        /// against the current take first and then the next take.
        /// </summary>
        internal void OnTakeParameterChanged(object sender, TakeParameterChangeArgs e)
        {
            Take currentTake = TakeListViewModel?.TakeList?.CurrentTake();
            Take nextTake = TakeListViewModel?.TakeList?.NextTake();

            // The file name is shown only for the current take, and this runs before the
            // ValidTakeFields check, so the label updates even when the edit fields are absent.
            // The enabled state is then recomputed.
            if (e.takeParameter == CLTakeParameter.FileName && currentTake != null && currentTake.TakeHandle == e.takeHandle)
            {
                if (currentFileName != null) currentFileName.Text = currentTake.Filename;
                EnableTakeTextUI();
            }

            if (!ValidTakeFields) return;
            switch (e.takeParameter)
            {
                // No filename used.
                case CLTakeParameter.SceneName:
                    // The current take is checked first, so if one handle matched both takes only
                    // the current field would update.
                    if (currentTake != null && currentTake.TakeHandle == e.takeHandle)
                    {
                        currentSceneField.Text = currentTake.Scene;
                    }
                    else if (nextTake != null && nextTake.TakeHandle == e.takeHandle)
                    {
                        nextSceneField.Text = nextTake.Scene;
                    }
                    break;
                case CLTakeParameter.TakeNumber:
                    if (currentTake != null && currentTake.TakeHandle == e.takeHandle)
                    {
                        currentTakeField.Text = currentTake.TakeNumber;
                    }
                    else if (nextTake != null && nextTake.TakeHandle == e.takeHandle)
                    {
                        nextTakeField.Text = nextTake.TakeNumber;
                    }
                    break;
                case CLTakeParameter.Notes:
                    if (currentTake != null && currentTake.TakeHandle == e.takeHandle)
                    {
                        currentNotesField.Text = currentTake.Notes;
                    }
                    else if (nextTake != null && nextTake.TakeHandle == e.takeHandle)
                    {
                        nextNotesField.Text = nextTake.Notes;
                    }
                    break;
            }
        }


        /// <summary>
        /// Example: connected with a view model while recording gives disabled next scene and next
        /// take fields, an enabled next notes field, and current fields enabled unless the current
        /// take is MP3. When disconnected, all six are disabled.
        /// </summary>
        internal void EnableTakeTextUI()
        {
            if (!ValidTakeFields) return;

            bool filesEnabled = isConnected && TakeListViewModel != null;
            // A missing transport view model counts as not recording.
            bool recording = (TransportViewModel != null) && TransportViewModel.TransportStatus.IsRecording();

            nextSceneField.Enabled = filesEnabled && !recording;
            nextTakeField.Enabled  = filesEnabled && !recording;
            nextNotesField.Enabled = filesEnabled;
            if ((TakeListViewModel != null) && (TakeListViewModel.TakeList != null))
            {
                Take currentTake = TakeListViewModel.TakeList.CurrentTake();
                if (currentTake != null)
                {
                    // The MP3 check only narrows the current-take fields; the next-take fields
                    // were already set above.
                    filesEnabled &= !currentTake.IsMP3;
                }
            }
            currentSceneField.Enabled = filesEnabled;
            currentTakeField.Enabled  = filesEnabled;
            currentNotesField.Enabled = filesEnabled;
        }

        /// <summary>
        /// When disconnected, everything is cleared. When connected, a missing current or next take
        /// leaves its fields unchanged rather than emptying them.
        /// </summary>
        internal void UpdateTakeTextUI()
        {
            if (!isConnected)
            {
                ClearTakeTextUI();
                return;
            }

            Take currentTake = null;
            Take nextTake = null;
            if (TakeListViewModel != null && TakeListViewModel.TakeList != null)
            {
                currentTake = TakeListViewModel.TakeList.CurrentTake();
                nextTake = TakeListViewModel.TakeList.NextTake();
            }

            if (currentTake != null && currentFileName != null)
            {
                currentFileName.Text = currentTake.Filename;
            }

            if (!ValidTakeFields) return;

            if (currentTake != null)
            {
                currentSceneField.Text = currentTake.Scene;
                currentTakeField.Text  = currentTake.TakeNumber;
                currentNotesField.Text = currentTake.Notes;
            }

            if (nextTake != null)
            {
                nextSceneField.Text = nextTake.Scene;
                nextTakeField.Text = nextTake.TakeNumber;
                nextNotesField.Text = nextTake.Notes;
            }
        }

        /// <summary>
        /// Text is refreshed before the enabled state is recomputed for the new list.
        /// </summary>
        private void OnTakeListChanged(object sender, EventArgs e)
        {
            UpdateTakeTextUI();
            EnableTakeTextUI();
        }

        /// <summary>
        /// The label is cleared even when the edit fields are absent; the six fields are cleared
        /// only when all exist.
        /// </summary>
        internal void ClearTakeTextUI()
        {
            if (currentFileName != null) currentFileName.Text = string.Empty;

            if (!ValidTakeFields) return;

            currentSceneField.Text = string.Empty;
            currentTakeField.Text  = string.Empty;
            currentNotesField.Text = string.Empty;
            nextSceneField.Text = string.Empty;
            nextTakeField.Text = string.Empty;
            nextNotesField.Text = string.Empty;
        }

        /// <summary>
        /// The enabled state is computed from ConnectionViewModel's status through isConnected, not
        /// from the event argument, while the argument alone decides whether to clear.
        /// </summary>
        public void OnConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            EnableTakeTextUI();
            if (e.ConnectionStatus != ConnectionStatus.Connected)
            {
                ClearTakeTextUI();
            }
            else
            {
                // Fix the character limits once we've connected
                // Fixes a crash from minor discrepancy in device support
                if (currentSceneField != null)
                {
                    // Reapplying the scene filters re-reads TakeListHelper.TakeSceneCharLimit, so
                    // a limit that differs once connected takes effect. The whole filter array is
                    // replaced, which is why SceneNameFilter is passed again.
                    currentSceneField.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(TakeListHelper.TakeSceneCharLimit), new SceneNameFilter() });
                }
                if (nextSceneField != null)
                {
                    nextSceneField.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(TakeListHelper.TakeSceneCharLimit), new SceneNameFilter() });
                }
            }
        }

        /// <summary>
        /// Connected only when a connection view model exists and reports Connected; with no view
        /// model, this counts as disconnected.
        /// </summary>
        private bool isConnected
        {
            get => ConnectionViewModel != null && ConnectionViewModel.ConnectionStatus == ConnectionStatus.Connected;
        }

        /// <summary>
        /// In theory this is unnecessary because the TakeTextField should always be destroyed when
        /// the parent MonitorActivity is destroyed. Well just leave this incase an incomplete lifecycle
        /// etc.
        /// </summary>
        public void SelfDestruct()
        {
            // The view models are released through their property setters, so each one
            // unsubscribes from its events. Setting TakeListViewModel to null also runs
            // ClearTakeTextUI and EnableTakeTextUI while the fields are still set, which is why
            // the fields are nulled afterwards.
            TakeListViewModel   = null;
            ConnectionViewModel = null;
            TransportViewModel  = null;
            ParentActivity      = null;
            currentFileName     = null;
            currentSceneField   = null;
            currentTakeField    = null;
            currentNotesField   = null;
            nextSceneField      = null;
            nextTakeField       = null;
            nextNotesField      = null;
        }
        
        /// <summary>
        /// Subscribe the TakeTextManager to be notified of changes
        /// from the given ITakeListViewModel.
        /// </summary>
        ITakeListViewModel _takeListViewModel;
        /// <summary>
        /// The old model is unsubscribed before the new one is subscribed, so assigning the same
        /// instance again leaves exactly one subscription. A non-null assignment does not refresh
        /// the fields; that waits for the next event. A null assignment clears and disables them at
        /// once.
        /// </summary>
        internal ITakeListViewModel TakeListViewModel {
            get => _takeListViewModel;
            set
            {
                if (_takeListViewModel != null)
                {
                    // unsubscribe to events on old view model
                    _takeListViewModel.TakeParameterChanged -= OnTakeParameterChanged;
                    _takeListViewModel.TakeListChanged      -= OnTakeListChanged;
                }

                _takeListViewModel = value;

                if (_takeListViewModel != null)
                {
                    // subscribe to events on new view model
                    _takeListViewModel.TakeParameterChanged += OnTakeParameterChanged;
                    _takeListViewModel.TakeListChanged      += OnTakeListChanged;
                }
                else
                {
                    ClearTakeTextUI();
                    EnableTakeTextUI();
                }
            }
        }

        IConnectionViewModel _connectionViewModel;
        /// <summary>
        /// Same swap pattern as TakeListViewModel, but with no UI refresh on assignment.
        /// </summary>
        public IConnectionViewModel ConnectionViewModel
        {
            get => _connectionViewModel;
            set
            {
                if (_connectionViewModel != null)
                {
                    // unsubscribe to events on old view model
                    _connectionViewModel.ConnectionStatusChanged -= OnConnectionStatusChanged;
                }

                _connectionViewModel = value;

                if (_connectionViewModel != null)
                {
                    // subscribe to events on new view model
                    _connectionViewModel.ConnectionStatusChanged += OnConnectionStatusChanged;
                }
            }
        }

        private ITransportViewModel transportViewModel;
        /// <summary>
        /// Nothing is subscribed here; the value is only read when EnableTakeTextUI decides whether
        /// recording blocks the next-take fields.
        /// </summary>
        public ITransportViewModel TransportViewModel
        {
            get => transportViewModel;
            set
            {
                transportViewModel = value;
            }
        }

    }

    /// <summary>
    /// Filters out Take Scene fields to only use valid characters.
    /// </summary>
    public class SceneNameFilter : Java.Lang.Object, IInputFilter
    {
        /// <summary>
        /// Returning an empty string rejects the whole inserted range, and returning null keeps it
        /// unchanged. Letters, digits and hyphen are allowed, so pasting "A-1" is accepted while "A
        /// 1" is dropped entirely because of the space.
        /// </summary>
        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            for (int i = start; i < end; i++)
            {
                if (!Java.Lang.Character.IsLetterOrDigit(source.CharAt(i)) && 
                    !Java.Lang.Character.ToString(source.CharAt(i)).Equals("-"))
                {
                    return new Java.Lang.String("");
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Filters out Take Number fields to only use valid characters.
    /// </summary>
    public class TakeNumberFilter : Java.Lang.Object, IInputFilter
    {
        /// <summary>
        /// Digits only; typing or pasting "12a" rejects the whole insertion, not just the letter.
        /// </summary>
        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            for (int i = start; i < end; i++)
            {
                if (!Java.Lang.Character.IsDigit(source.CharAt(i)))
                {
                    return new Java.Lang.String("");
                }
            }

            return null;
        }

        /// <summary>
        /// An empty string returns true without a dialog. Example: "32000" returns true, while
        /// "32001" shows a non-cancelable dialog whose OK button only dismisses it, and returns
        /// false. The return happens immediately, without waiting for the dialog.
        /// </summary>
        public static bool TakeNumberInRange(string text, Activity parentActivity)
        {
            int takeNum;
            bool validInput = int.TryParse(text, out takeNum);
            if (text.Length > 0)
            {
                if (!validInput || takeNum > 32000)
                {
                    AlertDialog.Builder ad = new AlertDialog.Builder(parentActivity);
                    ad.SetMessage("Invalid Size\n\n" +
                                  "Maximum size is 32000.")
                        .SetCancelable(false)
                        .SetPositiveButton("OK", (s, ev) => { });

                    ad.Create().Show();
                    return false;
                }
            }

            return true;
        }
    }

    public class TakeNotesFilter : Java.Lang.Object, IInputFilter
    {
        /// <summary>
        /// Allows letters, digits, space and the punctuation listed below. Any other character in
        /// the insertion, such as '&amp;' or '%', rejects the whole inserted range.
        /// </summary>
        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            for (int i = start; i < end; i++)
            {
                char ch = source.CharAt(i);
                if (!Java.Lang.Character.IsLetterOrDigit(ch) &&
                    !Java.Lang.Character.ToString(ch).Equals("_") &&
                    !Java.Lang.Character.ToString(ch).Equals("=") &&
                    !Java.Lang.Character.ToString(ch).Equals(" ") &&
                    !Java.Lang.Character.ToString(ch).Equals("-") &&
                    !Java.Lang.Character.ToString(ch).Equals("+") &&
                    !Java.Lang.Character.ToString(ch).Equals("?") &&
                    !Java.Lang.Character.ToString(ch).Equals("/") &&
                    !Java.Lang.Character.ToString(ch).Equals("\\") &&
                    !Java.Lang.Character.ToString(ch).Equals("#") &&
                    !Java.Lang.Character.ToString(ch).Equals("!") &&
                    !Java.Lang.Character.ToString(ch).Equals("*") &&
                    !Java.Lang.Character.ToString(ch).Equals("~") &&
                    !Java.Lang.Character.ToString(ch).Equals("^") &&
                    !Java.Lang.Character.ToString(ch).Equals(".") &&
                    !Java.Lang.Character.ToString(ch).Equals(",") &&
                    !Java.Lang.Character.ToString(ch).Equals(";") &&
                    !Java.Lang.Character.ToString(ch).Equals(":") &&
                    !Java.Lang.Character.ToString(ch).Equals("'") &&
                    !Java.Lang.Character.ToString(ch).Equals("`") &&
                    !Java.Lang.Character.ToString(ch).Equals("{") &&
                    !Java.Lang.Character.ToString(ch).Equals("}") &&
                    !Java.Lang.Character.ToString(ch).Equals("[") &&
                    !Java.Lang.Character.ToString(ch).Equals("]") &&
                    !Java.Lang.Character.ToString(ch).Equals("$") &&
                    !Java.Lang.Character.ToString(ch).Equals("@"))
                {
                    return new Java.Lang.String("");
                }
            }

            return null;
        }
    }

    public class TrackNameFilter : Java.Lang.Object, IInputFilter
    {
        /// <summary>
        /// Allows letters, digits, underscore, hyphen and space; anything else empties the
        /// insertion.
        /// </summary>
        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            for (int i = start; i < end; i++)
            {
                char ch = source.CharAt(i);
                if (!Java.Lang.Character.IsLetterOrDigit(ch) &&
                    !Java.Lang.Character.ToString(ch).Equals("_") &&
                    !Java.Lang.Character.ToString(ch).Equals("-") &&
                    !Java.Lang.Character.ToString(ch).Equals(" "))
                {
                    return new Java.Lang.String("");
                }
            }

            return null;
        }
    }

    public class TextFilter : Java.Lang.Object, IInputFilter
    {
        /// <summary>
        /// The characters accepted by FilterFormatted, taken from the constructor string.
        /// </summary>
        char[] allowedCharactorSet;

        public TextFilter(string allowedchars)
        {
            allowedCharactorSet = allowedchars.ToCharArray();
        }

        /// <summary>
        /// Each character of source is checked against the allowed set. One miss rejects the
        /// insertion by returning an empty string; otherwise source itself is returned. Example:
        /// with allowed "0123456789", "5a" is rejected.
        /// </summary>
        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            foreach (char c in source)
            {
                if (!allowedCharactorSet.Contains(c))
                {
                    return new Java.Lang.String("");
                }
            }

            return source;
        }
    }
}
