using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using WingmanX.Droid.Utilities;

namespace WingmanX.Droid.TakeList
{
    public static class TakeListHelper
    {
        /// <summary>
        /// Colours an editable take entry row and adds its label, as DisabledTakeRow does for the read-only ones.
        /// </summary>
        public static void AddRowLabel(TableRow row, Context context, string labelText)
        {
            // The padding, size and typeface match the file name in TakeListRow, so entry rows
            // look like list rows.
            row.SetBackgroundColor(DroidApp.lightPrimary);
            row.SetPadding(0, 10, 0, 10);

            TextView label = new TextView(context);
            label.SetPadding(20, 0, 0, 0);
            label.SetTextSize(ComplexUnitType.Dip, 20);
            label.SetTypeface(DisplayUtils.HelveticaBold, TypefaceStyle.Bold);
            label.SetTextColor(Color.White);
            label.Text = labelText;
            // The label wraps its text. TakeRow gives the edit field MatchParent so it takes the
            // rest of the row.
            row.AddView(label, new TableRow.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));
        }

        /// <summary>
        /// Longest scene name the take fields accept.
        /// </summary>
        public static int TakeSceneCharLimit = 20;

        /// <summary>
        /// Labels (and tags) of the track name rows, by track index: L, R, inputs 1..12, X1, X2 (Take.MaxTracks).
        /// </summary>
        public static readonly string[] TrackNames =
        {
            "L:", "R:", "1:", "2:", "3:", "4:", "5:", "6:", "7:", "8:", "9:", "10:", "11:", "12:", "X1:", "X2:"
        };
    }
}
