using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace WingmanX.Droid.Utilities
{
    /// <summary>
    /// Screen class, orientation, the app's bold font and the soft keyboard.
    /// </summary>
    public static class DisplayUtils
    {
        /// <summary>
        /// Smallest screen width (dp) from which the device counts as a tablet (Android's sw600dp).
        /// </summary>
        private const float TabletSmallestWidthDp = 600;

        /// <summary>
        /// The bold face used for labels, timecode and track names.
        /// </summary>
        public static Typeface HelveticaBold
        {
            // This is the system's default bold face; no Helvetica font file is loaded.
            get { return Typeface.DefaultBold; }
        }

        public static bool Tablet()
        {
            DisplayMetrics metrics = Application.Context.Resources.DisplayMetrics;
            // Pixels divided by density give dp, and the shorter side is used so rotation does not
            // matter; e.g. 1200x1920 px at density 2.0 is 600 dp, which counts as a tablet.
            float smallestWidthDp = Math.Min(metrics.WidthPixels, metrics.HeightPixels) / metrics.Density;

            return smallestWidthDp >= TabletSmallestWidthDp;
        }

        public static bool Landscape()
        {
            DisplayMetrics metrics = Application.Context.Resources.DisplayMetrics;

            // A square screen counts as portrait.
            return metrics.WidthPixels > metrics.HeightPixels;
        }

        public static void hideSoftKeyboard(Context context, View view)
        {
            // A null context or view returns silently rather than failing.
            if (context == null || view == null)
            {
                return;
            }

            InputMethodManager imm = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(view.WindowToken, 0);
        }

        public static void showSoftKeyboard(Context context, View view)
        {
            if (context == null || view == null)
            {
                return;
            }

            InputMethodManager imm = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
            imm.ShowSoftInput(view, ShowFlags.Implicit);
        }
    }
}
