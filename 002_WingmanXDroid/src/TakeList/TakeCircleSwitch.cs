/*
 * Builds a table row with a label and a switch, and passes each switch change to circledChanged
 * except those made through the IsCircled setter. The setter raises settingFromTake around its own
 * assignment, so OnCheckedChange ignores the CheckedChange event that this assignment fires.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using WingmanX.Droid.Utilities;

namespace WingmanX.Droid.TakeList
{
    /// <summary>
    /// The take entry row with the circled switch. Only the user's changes reach the callback.
    /// </summary>
    public class TakeCircleSwitch : TableRow
    {
        private readonly Switch circleSwitch;
        private readonly Action<bool> circledChanged;
        /// <summary>
        /// True only while the IsCircled setter runs; OnCheckedChange reads it to tell a change
        /// made by code from one made by the user.
        /// </summary>
        private bool settingFromTake;

        public TakeCircleSwitch(Context context, string labelText, Action<bool> circledChanged) : base(context)
        {
            this.circledChanged = circledChanged;

            TakeListHelper.AddRowLabel(this, context, labelText);

            circleSwitch = new Switch(context);
            circleSwitch.CheckedChange += OnCheckedChange;
            AddView(circleSwitch, new TableRow.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));
        }

        public bool IsCircled
        {
            get { return circleSwitch.Checked; }
            set
            {
                // The flag must be raised before Checked changes, because Android calls the
                // CheckedChange handler synchronously inside the assignment; without it, showing a
                // take's stored state would be reported back as a user edit.
                settingFromTake = true;
                circleSwitch.Checked = value;
                settingFromTake = false;
            }
        }

        public void EnableSwitch(bool enable)
        {
            circleSwitch.Enabled = enable;
        }

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (!settingFromTake)
            {
                circledChanged(e.IsChecked);
            }
        }
    }
}
