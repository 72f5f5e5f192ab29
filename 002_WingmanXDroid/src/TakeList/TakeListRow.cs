/*
 * Shows one take as a table row made of a red indicator strip, the file name and a "Circled"
 * marker, and reports taps through takeSelected with the take's handle. RowTake fills the texts
 * and the view tag from a Take. IsSelected switches the background between the highlight colour
 * and the app's light primary colour, and SetIndicator shows or hides the strip. The owner sets
 * all three, since a click changes neither the row's selection nor its indicator.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using WingmanX.Droid.Utilities;
using WingmanX.Models.TakeList;

namespace WingmanX.Droid.TakeList
{
    /// <summary>
    /// A row of the take list: the take's file name and whether it is circled, tagged with the take handle.
    /// Tapping it selects the take.
    /// </summary>
    public class TakeListRow : TableRow
    {
        /// <summary>
        /// Background of the selected row; unselected rows use DroidApp.lightPrimary.
        /// </summary>
        private static readonly Color selectedColor = new Color(77, 148, 255);

        private readonly View indicator;
        private readonly TextView fileName;
        private readonly TextView circled;
        private readonly Action<uint, bool> takeSelected;
        private Take take;
        private bool isSelected;

        public TakeListRow(Context context, Take take, Action<uint, bool> takeSelected) : base(context)
        {
            this.takeSelected = takeSelected;
            this.SetPadding(0, 10, 0, 10);

            // marks the next and current takes
            indicator = new View(context);
            indicator.SetBackgroundColor(Color.Red);
            // Invisible rather than Gone keeps the 10-pixel column's width, so file names stay
            // aligned whether or not the strip is shown.
            indicator.Visibility = ViewStates.Invisible;
            AddView(indicator, new TableRow.LayoutParams(10, ViewGroup.LayoutParams.MatchParent));

            fileName = new TextView(context);
            fileName.SetPadding(20, 0, 0, 0);
            fileName.SetTextSize(ComplexUnitType.Dip, 20);
            fileName.SetTypeface(DisplayUtils.HelveticaBold, TypefaceStyle.Bold);
            fileName.SetTextColor(Color.White);
            AddView(fileName, new TableRow.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));

            circled = new TextView(context);
            circled.SetPadding(20, 0, 0, 0);
            circled.SetTextSize(ComplexUnitType.Dip, 16);
            circled.SetTextColor(Color.White);
            AddView(circled, new TableRow.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));

            // Both assignments go through the setters, so texts, tag and background are filled at
            // once; a null take leaves take null, and clicks are then ignored.
            RowTake = take;
            IsSelected = false;

            this.Click += OnRowClick;
        }

        public Take RowTake
        {
            get { return take; }
            set
            {
                // A null value is ignored, and the row keeps showing the previous take.
                if (value == null)
                {
                    return;
                }

                take = value;
                // Stores the handle in the view tag as a Java Integer, since Tag takes a Java
                // object.
                Tag = new Java.Lang.Integer((int)take.TakeHandle);
                fileName.Text = take.Filename;
                circled.Text = take.Circled ? "Circled" : string.Empty;
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                this.SetBackgroundColor(value ? selectedColor : DroidApp.lightPrimary);
            }
        }

        public void SetIndicator(bool show)
        {
            indicator.Visibility = show ? ViewStates.Visible : ViewStates.Invisible;
        }

        private void OnRowClick(object sender, EventArgs e)
        {
            if (take != null)
            {
                // Reports the take shown at the moment of the tap, so a later RowTake assignment
                // changes what a tap selects.
                takeSelected(take.TakeHandle, true);
            }
        }
    }
}
