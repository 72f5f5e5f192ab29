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
        private bool settingFromTake;

        public TakeCircleSwitch(Context context, string labelText, Action<bool> circledChanged) : base(context)
        {
            this.circledChanged = circledChanged;

            this.SetBackgroundColor(DroidApp.lightPrimary);
            this.SetPadding(0, 10, 0, 10);

            TextView label = new TextView(context);
            label.SetPadding(20, 0, 0, 0);
            label.SetTextSize(ComplexUnitType.Dip, 20);
            label.SetTypeface(DisplayUtils.HelveticaBold, TypefaceStyle.Bold);
            label.SetTextColor(Color.White);
            label.Text = labelText;
            AddView(label, new TableRow.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));

            circleSwitch = new Switch(context);
            circleSwitch.CheckedChange += OnCheckedChange;
            AddView(circleSwitch, new TableRow.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));
        }

        public bool IsCircled
        {
            get { return circleSwitch.Checked; }
            set
            {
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
