/*
 * A single-line box for one sound report field that sends its text to doneAction, with the field's
 * setting ID and the setting's current index on the device. Text is sent on the keyboard's Done
 * key, or when focus leaves after editing. If Back was pressed, losing focus restores the text
 * from when focus was gained instead. Input is capped by the field's maximum length and allowed
 * characters, with keyboard suggestions off.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Graphics;
using Android.Views.InputMethods;
using Android.Support.V4.Content;

using WingmanX.Models.SoundReports;
using WingmanX.Models.DynLists;
using WingmanX.Droid.Utilities;

using WingmanX.Models;
using WingmanX.Models.CLink.Packets;

using WingmanX.Droid.HelperViews;
using WingmanX.ViewModels;

namespace WingmanX.Droid.SoundReports
{
    public class SoundReportTextEdit : UnfocusableEditText
    {
        bool saveWhenFocusChanges;
        /// <summary>
        /// The text to restore when an edit is abandoned; captured on focus gain and updated after
        /// each Done.
        /// </summary>
        public string RestoreValue { get; set; } = string.Empty;
        Action<CLSettingsListID, byte, string, View> doneAction;
        SoundReportFields field;

        // This is real-time updated with changes as they're sent to the
        // device.
        DynStringList setting;

        public SoundReportTextEdit(Context context, SoundReportFields field, ISoundReportsViewModel soundReport, Action<CLSettingsListID, byte, string, View> doneAction, InputTypes kbType) : base(context, null)
        {
            this.doneAction = doneAction;
            this.field = field;
            // Back clears saveWhenFocusChanges, so the focus loss that follows restores the old
            // text instead of sending.
            this.BackClickedCallback = OnBackClicked;
            var sr = soundReport.SoundReports.GetFromField(field);
            this.setting = soundReport.dynSettingsList.GetDynStringListbyID((CLSettingsListID)field);

            this.SetBackgroundColor(DroidApp.lightPrimary);
            this.SetPadding(0, 10, 10, 10);
            this.Gravity = GravityFlags.Center;
            this.Hint = sr.PlaceHolder;
            this.SetHintTextColor(Color.White);
            this.SetTextColor(Color.White);
            this.SetSingleLine(true);
            this.SetTextSize(ComplexUnitType.Sp, 20);
            Tag = (int)field;

            // The length filter uses the field's MaxLength, and TextFilter rejects characters
            // outside the field's allowed set.
            this.SetFilters(new IInputFilter[]
                        {
                            new InputFilterLengthFilter(sr.MaxLength), new TextFilter(sr.AllowedCharacterSet)
                        }
            );

            // Turn off suggestions for the given keyboard type.
            InputType = kbType | InputTypes.TextFlagNoSuggestions;

            // Force done button.
            ImeOptions = ImeAction.Done;
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Add event handler for soft keyboard done button when editor is active.
            EditorAction += OnEditorAction;
            FocusChange += OnFocusChange;
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            EditorAction -= OnEditorAction;
            FocusChange -= OnFocusChange;
        }

        void OnEditorAction(object sender, Android.Widget.TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == ImeAction.Done && doneAction != null && setting != null)
            {
                // The flag is cleared before ClearFocus, so the focus change it triggers doesn't
                // send the text again. Since RestoreValue now equals the sent text, the restore
                // branch leaves it as is.
                saveWhenFocusChanges = false;
                doneAction((CLSettingsListID)field, (byte)setting.selectedIndexOnDevice, Text, this);
                RestoreValue = Text;
                ClearFocus();
            }
        }

        void OnFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                this.RestoreValue = Text;
                // Arms sending on focus loss until Done or Back clears it.
                saveWhenFocusChanges = true;
            }
            else if (saveWhenFocusChanges)
            {
                // Tapping another control after typing sends the text as if Done were pressed.
                doneAction((CLSettingsListID)field, (byte)setting.selectedIndexOnDevice, Text, this);
                WingmanX.Droid.Utilities.DisplayUtils.hideSoftKeyboard(Context, this);
            }
            else
            {
                ((InputMethodManager)Context.GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(WindowToken, HideSoftInputFlags.None);
                // Puts back the text captured when focus was gained, discarding the edit.
                Text = RestoreValue;
            }
        }

        void OnBackClicked()
        {
            saveWhenFocusChanges = false;
        }
    }
}
