/*
 * Supplies a sound report selector with its string choices, using each position as the item ID. A
 * null array becomes an empty one, so Count is 0 instead of failing.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace WingmanX.Droid.SoundReports
{
    /// <summary>
    /// The choices of a sound report selector, shown as white text.
    /// </summary>
    public class SoundReportArrayAdapter : BaseAdapter<string>
    {
        readonly Context context;
        readonly string[] items;

        public SoundReportArrayAdapter(Context context, string[] items)
        {
            this.context = context;
            this.items = items ?? new string[0];
        }

        public override string this[int position] { get { return items[position]; } }

        public override int Count { get { return items.Length; } }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled TextView is reused; the white 20sp text and padding are set just when a
            // new view is created, and the text is replaced on every call.
            TextView view = convertView as TextView;
            if (view == null)
            {
                view = new TextView(context);
                view.SetTextColor(Color.White);
                view.SetTextSize(ComplexUnitType.Sp, 20);
                view.SetPadding(20, 10, 10, 10);
            }

            view.Text = items[position];
            return view;
        }
    }
}
