/*
 * Sound report row label: single-line, bold 20 dip Helvetica in white on the light primary colour,
 * with 20 pixels of left padding.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Graphics;

namespace WingmanX.Droid.SoundReports
{
    public class SoundReportTextLabel : TextView
    {
        public SoundReportTextLabel(Context context) : base(context)
        {
            SetTextColor(Color.White);
            SetTextSize(ComplexUnitType.Dip, 20);
            SetPadding(20, 10, 0, 10); 

            SetBackgroundColor(DroidApp.lightPrimary);
            SetTypeface(Utilities.DisplayUtils.HelveticaBold, TypefaceStyle.Bold);

            SetSingleLine(true);
        }
    }
}
