/*
 * Builds a labelled single-line text field for one take entry value and decides when an edit is
 * committed to the edited callback. Done commits at once and clears focus. Losing focus otherwise
 * also commits, unless Back was pressed; in that case the text goes back to what it was when the
 * field gained focus. saveWhenFocusChanges carries this decision from the editor-action and Back
 * callbacks to the focus handler, and restoreValue holds the text to go back to.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using WingmanX.Droid.HelperViews;
using WingmanX.Droid.Utilities;

namespace WingmanX.Droid.TakeList
{
    /// <summary>
    /// A take entry row: a label and an editable field (tagged with the label; the row is tagged label + "row").
    /// Done or leaving the field hands the text to the edited callback with the row's track index (-1 = no track);
    /// Back drops the edit.
    /// </summary>
    public class TakeRow : TableRow
    {
        private readonly UnfocusableEditText edit;
        private readonly Action<string, int> edited;
        private readonly int trackIndex;

        /// <summary>
        /// Set when the field gains focus. Done and Back clear it, so the later loss of focus
        /// either skips a second edited call (after Done) or reverts the text (after Back).
        /// </summary>
        private bool saveWhenFocusChanges;
        /// <summary>
        /// Text written back when focus leaves without a commit. Done updates it, so the reset
        /// after its ClearFocus writes back the committed text unchanged.
        /// </summary>
        private string restoreValue = string.Empty;

        public TakeRow(Context context, string labelText, int trackIdx, Action<string, int> edited, IInputFilter[] filters) : base(context)
        {
            this.edited = edited;
            this.trackIndex = trackIdx;
            // For example, the label "L:" gives the row tag "L:row" and the field tag "L:".
            this.Tag = labelText + "row";

            TakeListHelper.AddRowLabel(this, context, labelText);

            edit = new UnfocusableEditText(context, null);
            edit.Tag = labelText;
            edit.SetTextColor(Color.White);
            edit.SetTextSize(ComplexUnitType.Dip, 20);
            edit.SetPadding(20, 0, 0, 0);
            edit.SetSingleLine(true);
            edit.SetFilters(filters);
            edit.InputType = InputTypes.ClassText | InputTypes.TextFlagNoSuggestions;
            edit.ImeOptions = ImeAction.Done;
            edit.EditorAction += OnEditorAction;
            edit.FocusChange += OnFocusChange;
            edit.BackClickedCallback = OnBackClicked;
            AddView(edit, new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public void DisableAndGrayOut(bool disable)
        {
            edit.Enabled = !disable;
            this.SetBackgroundColor(disable ? Color.DimGray : DroidApp.lightPrimary);
        }

        private void OnEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Only the Done action commits; other editor actions do nothing here.
            if (e.ActionId != ImeAction.Done)
            {
                return;
            }

            // Cleared before ClearFocus, so the focus-loss handler takes the restore branch
            // instead of calling edited a second time.
            saveWhenFocusChanges = false;
            edited(edit.Text, trackIndex);
            // Recorded after the callback, so the reset in OnFocusChange writes back this same
            // text rather than the text from before the edit.
            restoreValue = edit.Text;

            DisplayUtils.hideSoftKeyboard(Context, edit);
            edit.ClearFocus();
        }

        private void OnFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                restoreValue = edit.Text;
                saveWhenFocusChanges = true;
            }
            else if (saveWhenFocusChanges)
            {
                saveWhenFocusChanges = false;
                edited(edit.Text, trackIndex);
            }
            else
            {
                // Reached after Back or after Done. After Back it drops the typed text; after
                // Done, restoreValue already equals the current text.
                edit.Text = restoreValue;
            }
        }

        private void OnBackClicked()
        {
            // Only clears the flag; the revert happens in OnFocusChange once focus leaves the
            // field.
            saveWhenFocusChanges = false;
        }
    }
}
