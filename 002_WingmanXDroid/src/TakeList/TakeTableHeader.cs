/*
 * Builds a one-cell table row holding a white 16dip label indented 40 pixels; TakeEntryFragment
 * uses it for the TRACKS header and sets the row background itself.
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
    public class TakeTableHeader : TableRow
    {
        public TakeTableHeader(Context context, string labelText) : base(context)
        {
            TextView label = new TextView(context);
            label.SetPadding(40, 0, 0, 0);
            label.SetTextSize(ComplexUnitType.Dip, 16);
            label.SetTextColor(Color.White);
            label.Text = labelText;
            AddView(label, new TableRow.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));
        }
    }
}
