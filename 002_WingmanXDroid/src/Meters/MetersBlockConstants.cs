/*
 * Holds the set of rectangles that the bounds calculator fills for each channel strip, along with
 * pixel sizes for laying out a block of meters. BoundsArgs keeps one Rect per region (auto-mix
 * indicator, enable box, meter, limiter bar and tick area), so one instance can be refilled on
 * each layout and read while drawing. The tablet-dependent margins are chosen once at class
 * initialization, HorzMeterMaxHeight is recomputed on each read, and the dp sizes are cached on
 * first read.
 */
using Android.Graphics;
using Android.Util;
using WingmanX.Droid.Utilities;

namespace WingmanX.Droid.Meters
{

    public class BoundsArgs
    {
        /// <summary>
        /// Starts with five empty rectangles, so IsEmpty checks made before the first layout see
        /// empty regions.
        /// </summary>
        public BoundsArgs() : this(new Rect(), new Rect(), new Rect(), new Rect(), new Rect()) { }

        public BoundsArgs(
            Rect autoMixBounds,
            Rect enableBounds,
            Rect meterBounds,
            Rect limiterBounds,
            Rect tickDrawBounds
        )
        {
            AutoMixBounds = autoMixBounds;

            EnableBounds = enableBounds;

            MeterBounds = meterBounds;

            LimiterBounds = limiterBounds;

            TickDrawBounds = tickDrawBounds;
        }

        public Rect AutoMixBounds { get; set; }

        public Rect EnableBounds { get; set; }

        public Rect MeterBounds { get; set; }

        public Rect LimiterBounds { get; set; }

        public Rect TickDrawBounds { get; set; }
    }

    public class MetersBlockConstants
    {
        //
        // Styling constants
        //

        public static float MARGIN_X = 2; // px

        public static float MARGIN_Y = 2; // px

        /// <summary>
        /// The tablet check runs once, when the class is first used.
        /// </summary>
        public static float MARGIN_METER_TO_ENABLE_BOX = DisplayUtils.Tablet() ? 16 : 4; // px

        public static float MARGIN_METER_TO_DB_LABEL = 2; // px

        public static float MARGIN_METER_TO_METER = 4; // px

        public static float MARGIN_TICK_TO_TICK = 1; // px

        public static float MARGIN_TICK_TO_METER_FRAME_X = 2; // px

        public static float MARGIN_TICK_TO_METER_FRAME_Y = 2; // px

        public static float HEIGHT_TRACK_ENABLE_BOX = DisplayUtils.Tablet() ? 32 : 20; // px

        public static float WIDTH_TRACK_ENABLE_BOX = 32; // px

        public static float WIDTH_TICK_MAX = 3; // px

        public static float HEIGHT_DB_LABEL = 14; // px

        public static int TRACKVIEW_TAG_OFFSET = 90; // unitless

        /// <summary>
        /// Recomputed on each read, so a rotation changes the limit: 40 px on landscape tablets, 60
        /// on portrait tablets, 100 on phones.
        /// </summary>
        public static int HorzMeterMaxHeight
        {
            get
            {
                if (DisplayUtils.Tablet())
                {
                    if (DisplayUtils.Landscape())
                    {
                        return 40;
                    }
                    else
                    {
                        return 60;
                    }
                }
                else
                {
                    return 100;
                }
            }
        } 

        /// <summary>
        /// 5 dp converted to pixels with the app's display metrics on first read, then cached.
        /// </summary>
        public static int DB_LABEL_WIDTH
        {
            get
            {
                if (_db_label_width == null)
                {
                    _db_label_width = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, Android.App.Application.Context.Resources.DisplayMetrics);
                }

                return (int)_db_label_width;
            }
        }

        public static int TRACK_EDIT_VIEW_HEIGHT
        {
            get
            {
                if (_track_edit_view_height == null)
                {
                    _track_edit_view_height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 8, Android.App.Application.Context.Resources.DisplayMetrics);
                }

                return (int)_track_edit_view_height;
            }
        }

        private static int? _db_label_width = null;

        private static int? _track_edit_view_height = null;
    }



}
