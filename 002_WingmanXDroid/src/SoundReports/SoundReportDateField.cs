/*
 * A single-line text field that turns a typed date into a settings-list update when the keyboard's
 * Done action fires. The update callback comes in through the constructor, and the editor-action
 * handler is attached while the view is in a window and removed when it is detached. After an
 * update is sent, the keyboard is hidden and the focus cleared.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using WingmanX.Droid.Utilities;
using WingmanX.Models.CLink.Packets;

namespace WingmanX.Droid.SoundReports
{
    /// <summary>
    /// The sound report date (settings list SoundReportInfoDate): item 0 is "None", item 1 "System Date",
    /// anything else typed is added to the list and selected.
    /// </summary>
    public class SoundReportDateField : EditText
    {
        const string None = "None";
        const string SystemDate = "System Date";

        Action<CLSettingsListID, CLSettingsListSetAction, byte, string> updateSetting;

        public SoundReportDateField(Context context, Action<CLSettingsListID, CLSettingsListSetAction, byte, string> updateSetting) : base(context)
        {
            this.updateSetting = updateSetting;

            this.SetBackgroundColor(DroidApp.lightPrimary);
            this.SetPadding(0, 10, 10, 10);
            this.SetHintTextColor(Color.White);
            this.SetTextColor(Color.White);
            this.SetSingleLine(true);
            this.SetTextSize(ComplexUnitType.Sp, 20);

            InputType = InputTypes.ClassText | InputTypes.TextFlagNoSuggestions;
            ImeOptions = ImeAction.Done;
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            EditorAction += OnEditorAction;
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            EditorAction -= OnEditorAction;
        }

        void OnEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Other editor actions, or a missing callback, send nothing and leave the keyboard
            // open.
            if (e.ActionId != ImeAction.Done || updateSetting == null)
            {
                return;
            }

            string date = Text.Trim();
            // Blank text or "None" in any case selects index 0; for example "  NONE " trims to
            // "NONE" and matches.
            if (date.Length == 0 || date.Equals(None, StringComparison.OrdinalIgnoreCase))
            {
                updateSetting(CLSettingsListID.SoundReportInfoDate, CLSettingsListSetAction.SelectItemAtIndex, 0, string.Empty);
            }
            else if (date.Equals(SystemDate, StringComparison.OrdinalIgnoreCase))
            {
                updateSetting(CLSettingsListID.SoundReportInfoDate, CLSettingsListSetAction.SelectItemAtIndex, 1, string.Empty);
            }
            else
            {
                // Any other text goes out as an item to add and select, with the trimmed date as
                // the value and 0 as the index.
                updateSetting(CLSettingsListID.SoundReportInfoDate, CLSettingsListSetAction.SelectAddItem, 0, date);
            }

            DisplayUtils.hideSoftKeyboard(Context, this);
            ClearFocus();
        }
    }
}
