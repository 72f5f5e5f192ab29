/*
 * Sound report section header: auto-resizing 16 dip white text on the dark primary colour, with 20
 * pixels of top padding.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Graphics;
using WingmanX.Droid.HelperViews;

namespace WingmanX.Droid.SoundReports
{
    public class SoundReportHeader : AutoResizeTextView
    {
        public SoundReportHeader(Context context) : base(context)
        {
            SetTextSize(ComplexUnitType.Dip, 16);
            SetBackgroundColor(DroidApp.darkPrimary);
            SetTextColor(Color.White);
            SetPadding(5, 20, 0, 0);
        }
    }
}
