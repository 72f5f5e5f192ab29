/*
 * Builds a read-only table row with a bold white label on a dim gray background, followed by an
 * initially empty white text view whose Tag is the label text, so a caller can find that value
 * view with FindViewWithTag(labelText) and fill it later.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using WingmanX.Droid.Utilities;

namespace WingmanX.Droid.TakeList
{
    public class DisabledTakeRow : TableRow
    {
        public DisabledTakeRow(Context context, string labelText): base(context)
        {
            this.SetBackgroundColor(Color.DimGray);
            this.SetPadding(0, 10, 0, 10);

            TextView label = new TextView(context);
            label.SetPadding(20, 0, 0, 0);
            label.SetTextSize(ComplexUnitType.Dip, 20);
            label.SetTypeface(DisplayUtils.HelveticaBold, TypefaceStyle.Bold);
            label.SetTextColor(Color.White);
            label.Text = labelText;
            AddView(label, new TableRow.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));

            TextView text = new TextView(context);
            text.Text = string.Empty;
            // The tag reuses the label string; TakeEntryFragment looks the filename value up by
            // "Filename:", so changing the label also changes the lookup key.
            text.Tag = labelText;
            text.SetTextColor(Color.White);
            text.SetTextSize(ComplexUnitType.Dip, 20);
            text.SetPadding(20, 0, 0, 0);
            AddView(text, new TableRow.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));
        }
    }
}
