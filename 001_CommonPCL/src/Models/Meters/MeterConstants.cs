/*
 * Static tables of short labels and default names, each indexed by meter position within a group,
 * plus the group and display limits. Every array has exactly 12 entries. The arrays are public and
 * not readonly, so any caller can replace or edit them for the whole program.
 */
using System;

namespace WingmanX.Models.Meters
{
    public class MeterConstants
    {
        public MeterConstants() { }

        /// <summary>
        /// Matches the 12-entry length of every table here. Being static and not const, it can
        /// change at runtime, but the arrays do not grow with it.
        /// </summary>
        public static int MAX_NUM_METERS_PER_GROUP = 12;
        public static int MAX_NUM_METERS_DISPLAYED_VERT = 12;
        public static int MAX_NUM_METERS_DISPLAYED_HORIZ = 2;
        /// <summary>
        /// A hold of 3 steps would last 3 × 500 = 1500 ms.
        /// </summary>
        public const int BALLISTICS_MULTIPLER_MS_GLOBAL = 500; // peak hold time of one PeakHold step

        public static String[] INPUT_METER_SHORT_LABELS =
            new String[]{
            "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12",};
        public static String[] OUTPUT_METER_SHORT_LABELS =
            new String[]{
            "L", "R", "X1", "X2", "X3", "X4", "X5", "X6", "", "", "", "" };
        /// <summary>
        /// Each return label covers two adjacent meters, so positions 0 and 1 both read RTA.
        /// </summary>
        public static String[] RETURN_METER_SHORT_LABELS =
            new String[]{
            "RTA", "RTA", "RTB", "RTB", "RTC", "RTC", "", "", "", "", "", "" };
        public static String[] TRACK_METER_SHORT_LABELS =
            new String[] {
            "L", "R", "X1", "X2", "", "", "", "", "", "", "", "" };
        public static String[] AUX_METER_SHORT_LABELS =
            new String[] {
            "A1", "A2", "U1", "U2", "U3", "U4", "", "", "", "", "", "" };

        public static String[] INPUT_METER_DEFAULT_NAMES =
            new String[] {
            "Ch1", "Ch2", "Ch3", "Ch4", "Ch5", "Ch6", "Ch7", "Ch8", "Ch9", "Ch10", "Ch11", "Ch12"};
        /// <summary>
        /// The name tables run further than the matching short-label tables: output names go to
        /// X10, while short labels stop at X6.
        /// </summary>
        public static String[] OUTPUT_METER_DEFAULT_NAMES =
            new String[] {
            "L Output", "R Output", "X1 Output", "X2 Output", "X3 Output", "X4 Output", "X5 Output", "X6 Output", "X7 Output", "X8 Output", "X9 Output", "X10 Output"};
        public static String[] RETURN_METER_DEFAULT_NAMES =
            new String[] {
            "RTA", "RTA", "RTB", "RTB", "RTC", "RTC", "", "", "", "", "", "" };
        public static String[] TRACK_METER_DEFAULT_NAMES =
            new String[] {
            "MixL", "MixR", "Track 1", "Track 2", "Track 3", "Track 4", "Track 5", "Track 6", "", "", "", "" };
        public static String[] AUX_METER_DEFAULT_NAMES =
            new String[] {
            "Aux1", "Aux2", "USB1", "USB2", "USB3", "USB4", "USB5", "USB6", "", "", "", "" };

        /// <summary>
        /// Unlike the arrays above, these names are readonly and cannot be reassigned.
        /// </summary>
        public static readonly String AMBISONIC_W_NAME = "W";
        public static readonly String AMBISONIC_X_NAME = "X";
        public static readonly String AMBISONIC_Y_NAME = "Y";
        public static readonly String AMBISONIC_Z_NAME = "Z";
        public static readonly String AMBISONIC_BINAURAL_LEFT_NAME = "bl";
        public static readonly String AMBISONIC_BINAURAL_RIGHT_NAME = "br";
    }
}
