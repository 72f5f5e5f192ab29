/*
 * Draws one audio channel's level meter as an Android view group and hosts its track-name, enable
 * and arm controls. OnLayout asks BoundsCalculators to fill the shared bounds object with the
 * meter, tick, enable, limiter and auto-mix rectangles, then places the child views in them.
 * DispatchDraw reads those same rectangles on every frame. Each draw paints the background bitmap,
 * masks the unlit ticks in black, adds the held peak dot, recolors the arm box, then draws the
 * limiter and auto-mix indicators before the children. Peak-hold and peak-only decay keep their
 * state in counters that advance once per DrawBoxes call, so their timing follows the redraw rate.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using WingmanX.Droid.HelperViews;
using WingmanX.Models.Meters;
using WingmanX.Models.Transport;
using WingmanX.ViewModels;
using static WingmanX.Droid.Utilities.DisplayUtils;
using View = Android.Views.View;

namespace WingmanX.Droid.Meters
{
    public class ChannelStrip : ViewGroup
    {
        /// <summary>
        /// Backing field for enableTextColor; Initialize reads it when it creates the enable
        /// button, so a value set before then still takes effect.
        /// </summary>
        private Color _enableTextColor = Color.White;
        public Color enableTextColor { get => _enableTextColor; set { _enableTextColor = value; enableButton?.SetTextColor(value); } }

        /// <summary>
        /// Selects the display mode for DrawBoxes: exactly PeakOnly replaces the VU bar with a
        /// falling peak bar, and any value sharing a bit with PeakOnly turns on the peak dot.
        /// </summary>
        public MeterBallistics ballistic = MeterBallistics.PeakVU;
        /// <summary>
        /// Draw calls left before the peak-only bar drops another tick.
        /// </summary>
        private int peakOnlyDecayTimer;
        /// <summary>
        /// Draw calls left before the peak dot drops a tick; it starts at the hold time and is
        /// later refilled from peakDotDecayRate.
        /// </summary>
        private int peakDotDecayTimer;
        /// <summary>
        /// Refill value for peakDotDecayTimer; it halves on each refill, so the dot falls faster
        /// and faster until it drops one tick per draw.
        /// </summary>
        private int peakDotDecayRate;
        /// <summary>
        /// Ticks lit by the peak-only bar, from 0 to NUM_TICKS.
        /// </summary>
        private int peakOnlySegment;
        /// <summary>
        /// Lit-tick count whose top tick carries the peak dot; 0 or 1 means no dot is drawn.
        /// </summary>
        private int peakDotSegment;
        /// <summary>
        /// Filled in place by BoundsCalculators in OnLayout and read by every draw; all rectangles
        /// stay empty until the first layout with a Meter.
        /// </summary>
        private BoundsArgs bounds = new BoundsArgs();
        /// <summary>
        /// Shared by all drawing methods, each of which sets the style and color it needs before
        /// drawing.
        /// </summary>
        private Paint paint = new Paint();
        /// <summary>
        /// Drawn under the tick mask, so whatever part the mask leaves uncovered is what shows as
        /// lit ticks.
        /// </summary>
        public Bitmap backgroundBitmap;
        /// <summary>
        /// The darker color below replaces this one when the meter's display extras carry
        /// DARK_TRACK_NAME_TEXT.
        /// </summary>
        public Color trackNameColor = Color.White;
        public Color darkenedTrackNameColor = Color.Gray;
        /// <summary>
        /// Last background given to the enable button, so ColorArmBox replaces it only when the
        /// wanted color changes; Transparent marks that the layered armed-playback background is in
        /// place.
        /// </summary>
        private Color _ButtonColor = Color.Aqua;

        /// <summary>
        /// Created from code, with the orientation chosen by the caller.
        /// </summary>
        public ChannelStrip(Context context, bool isVert) : base(context)
        {
            Initialize(isVert);
        }

        /// <summary>
        /// Inflated from layout XML; these strips are always vertical because Initialize defaults
        /// to true.
        /// </summary>
        public ChannelStrip(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
            Initialize();
        }

        public ChannelStrip(Context context, IAttributeSet attrs, int defStyle) :
            base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// When false, a tap on the track name shrinks the name button to zero size, so further
        /// taps miss it until the next layout.
        /// </summary>
        public bool isValid { get; set; }

        public bool isVertical { get; set; }

        /// <summary>
        /// Source of levels, names and flags; OnLayout and DispatchDraw do nothing while it is
        /// null, and DrawBoxes, ColorArmBox, DrawLimiter and ClearPeaks need it set before they are
        /// called.
        /// </summary>
        public IMeter Meter { get; set; }

        /// <summary>
        /// Peak-dot hold time, converted to draw calls by GetDisplayTimeValue like the millisecond
        /// decay constants; 0 turns the dot off in peak-only mode and int.MaxValue holds it
        /// indefinitely.
        /// </summary>
        public int unitlessPeakHoldTime { get; set; }

        public bool userAllowedToNameTrack { get; set; }

        /// <summary>
        /// Transparent button laid over the whole meter rectangle, which turns a tap on the meter
        /// into a track-name edit.
        /// </summary>
        private Button trackNameButton;

        public TextView trackNameLabel;

        private bool _trackNameVisible;

        /// <summary>
        /// Visibility is handled by removing the label from the view group and adding it back. The
        /// Parent check prevents a second AddView of a label that is already a child, which Android
        /// rejects.
        /// </summary>
        public bool trackNameVisible
        {
            get => _trackNameVisible;

            set
            {
                if (!value && trackNameLabel != null)
                    RemoveView(trackNameLabel);
                else if (value && trackNameLabel != null && trackNameLabel.Parent == null)
                    AddView(trackNameLabel);
                _trackNameVisible = value;
            }
        }

        private Button enableButton;

        private TextView armLabel;

        public IMeterViewModel metersViewModel { get; set; }
        public ITakeListViewModel takeListViewModel { get; set; }

        /// <summary>
        /// Checked by OnArmClick and passed along with TrackEdited.
        /// </summary>
        public bool userAllowedToArm;

        /// <summary>
        /// Meter.Linked as of the last name refresh in DispatchDraw, kept so that a change in link
        /// state is noticed.
        /// </summary>
        private bool linked = false;

        /// <summary>
        /// Random color with red and blue in 156–255 and green in 56–105; a new Random is created
        /// on each read.
        /// </summary>
        private Color rand
        {
            get
            {
                Random random = new Random();
                return new Color(random.Next(100) + 156, random.Next(50) + 56, random.Next(100) + 156, 255);
            }
        }

        /// <summary>
        /// Fires when a track is edited by the client
        /// </summary>
        public event EventHandler<TrackEditedArgs> TrackEdited = delegate { };

        //
        // Methods
        //

        private void Initialize(bool vert = true)
        {
            // Lets child views draw past their own bounds.
            SetClipChildren(false);

            isVertical = vert;

            trackNameButton = new Button(Context);
            trackNameButton.Click += OnTrackClick;
            trackNameButton.SetBackgroundColor(Color.Transparent);
            AddView(trackNameButton);

            if (isVertical)
            {
                trackNameLabel = new VerticalTextView(Context);
                trackNameLabel.ClipToOutline = false;
            }
            else
            {
                trackNameLabel = new TextView(Context);
            }


            trackNameLabel.SetTypeface(HelveticaBold, TypefaceStyle.Bold);

            trackNameLabel.SetTextColor(Color.White);

            trackNameLabel.Elevation = 100;
            // Single line, so a long name is cut off rather than wrapped across the narrow meter.
            trackNameLabel.SetSingleLine(true);

            // Each label is added after the control it covers, and it is given elevation 100, so
            // it draws above that control.
            AddView(trackNameLabel);

            enableButton = new Button(Context);

            enableButton.SetTextColor(enableTextColor);

            AddView(enableButton);

            armLabel = new TextView(Context);

            armLabel.SetTextColor(Color.White);

            // Taps on the arm label, which covers the enable button, request an arm toggle; the
            // enable button itself gets no click handler here.
            armLabel.Click += (sender, e) => { OnArmClick(); };

            armLabel.Elevation = 100;

            AddView(armLabel);
        }

        // Measures the ChannelStrip
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Uses the size in each spec whatever its mode, so the strip takes exactly what the
            // parent offers; no child is measured here, and the arm label is measured in OnLayout.
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            var widthSpecSize = MeasureSpec.GetSize(widthMeasureSpec);
            var heightSpecSize = MeasureSpec.GetSize(heightMeasureSpec);
            SetMeasuredDimension(widthSpecSize, heightSpecSize);
        }

        // Lays out the ChannelStrip
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Without a meter nothing is placed, and the children keep whatever frames they had.
            if (Meter == null)
                return;

            int index = Meter.index % 2;

            // Bounds are computed in local coordinates from the strip's own size; linking on
            // either side, tablet layout and whether auto-mixing is on all affect how the
            // rectangles are split.
            BoundsCalculators.CalculateBounds(bounds, new Rect(0, 0, r - l, b - t),
                isVertical, Meter.LinkedLeft, Meter.LinkedRight, Tablet(), mixMode != AutoMixerMode.Off);

            // The name is blanked when there is no name, no tick area, or the name is hidden.
            // Otherwise it gets one leading space, which DispatchDraw trims off before comparing
            // it with Meter.TrackName.
            if (
                string.IsNullOrEmpty(Meter.TrackName)
                || bounds.TickDrawBounds.IsEmpty
                || !trackNameVisible
            )
            {
                trackNameLabel.SetText("", TextView.BufferType.Normal);
            }
            else
            {
                trackNameLabel.SetText(" " + Meter.TrackName, TextView.BufferType.Normal);
            }

            trackNameLabel.SetTextColor(Meter.DispExtras.HasFlag(MeterSpecialDisplayInfo.DARK_TRACK_NAME_TEXT)
                ? darkenedTrackNameColor
                : trackNameColor);

            // Text size is the enable height, capped at 60% of the strip's shorter side. Example:
            // a 30 px wide strip with ENABLE_HEIGHT 12 gets min(12, 18) = 12 px.
            float minSide = Math.Min(ChannelStripConstants.ENABLE_HEIGHT, 0.6f * Math.Min(Width, Height));

            if (isVertical)
            {
                // Centers a band 1.35 text sizes wide across the meter. Example: meter width 40
                // and minSide 12 give (40 − 16.2) / 2 = 11.9, truncated to 11 px per side. A meter
                // narrower than the band gives negative padding, and the label then extends past
                // the meter.
                int padding = (int)((bounds.MeterBounds.Width() - (minSide * 1.35)) / 2);
                trackNameLabel.Layout(bounds.MeterBounds.Left + padding, bounds.MeterBounds.Top,
                    bounds.MeterBounds.Right - padding, bounds.MeterBounds.Bottom);
            }
            else
            {
                // Same centering, across the meter's height, for horizontal strips.
                int padding = (int)((bounds.MeterBounds.Height() - (minSide * 1.35)) / 2);
                trackNameLabel.Layout(bounds.MeterBounds.Left, bounds.MeterBounds.Top + padding,
                    bounds.MeterBounds.Right, bounds.MeterBounds.Bottom - padding);
            }

            trackNameLabel.SetTextSize(ComplexUnitType.Px, minSide);

            trackNameButton.Layout(bounds.MeterBounds.Left,
                bounds.MeterBounds.Top,
                bounds.MeterBounds.Right,
                bounds.MeterBounds.Bottom);

            enableButton.Layout(bounds.EnableBounds.Left, bounds.EnableBounds.Top,
                bounds.EnableBounds.Right, bounds.EnableBounds.Bottom);

            armLabel.Gravity = GravityFlags.Center;

            // Measured with exact specs before Layout, since OnMeasure does not measure children.
            armLabel.Measure(
                MeasureSpec.MakeMeasureSpec(bounds.EnableBounds.Width(), MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(bounds.EnableBounds.Height(), MeasureSpecMode.Exactly)
            );

            armLabel.SetText(Meter.ShortLabel, TextView.BufferType.Normal);

            armLabel.Layout(bounds.EnableBounds.Left, bounds.EnableBounds.Top,
                bounds.EnableBounds.Right, bounds.EnableBounds.Bottom);

            // Read after Layout has sized the label: half its smaller side, so a 24×16 enable box
            // gives 8 px text.
            int size = (int)(0.5 * Math.Min(armLabel.Width, armLabel.Height));

            armLabel.SetTextSize(ComplexUnitType.Px, size);
        }
        // Draw background bitmap surface on canvas
        protected override void DispatchDraw(Canvas canvas)
        {
            // Nothing is drawn, not even the children, until a meter is attached.
            if (Meter == null)
                return;

            // Refreshes the name at draw time too, so a renamed or relinked track updates on the
            // next frame without a new layout; trimming the leading space lets the padded label
            // match the raw name.
            if ((Meter.Linked != linked || trackNameLabel.Text.TrimStart(' ') != Meter.TrackName) && trackNameVisible && !bounds.TickDrawBounds.IsEmpty)
            {
                trackNameLabel.SetText(" " + Meter.TrackName, TextView.BufferType.Normal);
                linked = Meter.Linked;
            }

            // A disposed bitmap, or one whose Java side is null, skips only the background; the
            // meter boxes and overlays still draw.
            try
            {
                if (backgroundBitmap != null)
                {
                    // The same rectangle is used as source and destination, so the bitmap is
                    // copied unscaled and in the strip's own coordinates.
                    canvas.DrawBitmap(backgroundBitmap, bounds.MeterBounds, bounds.MeterBounds, paint);
                }
            }
            catch (ObjectDisposedException) { }
            catch (Java.Lang.NullPointerException) { }


            // The order matters: the mask and peak dot go over the background, and
            // base.DispatchDraw runs last so the child labels and buttons draw over all custom
            // painting.
            DrawBoxes(canvas);

            // Reapplied on every frame, so a change to userAllowedToNameTrack takes effect on the
            // next draw.
            trackNameButton.Enabled = userAllowedToNameTrack;

            ColorArmBox();

            DrawLimiter(canvas);

            DrawAutomixMixAssist(canvas);

            base.DispatchDraw(canvas);
        }

        /// <summary>
        /// Runs once per frame and advances the peak timers, so extra calls make the decay faster.
        /// </summary>
        public void DrawBoxes(Canvas canvas)
        {
            bool peakDotEnabled = ((int)ballistic & (int)MeterBallistics.PeakOnly) != 0;
            bool peakOnly = ballistic == MeterBallistics.PeakOnly;

            // A zero hold time in peak-only mode disables the dot entirely.
            if (peakOnly && unitlessPeakHoldTime == 0)
                peakDotEnabled = false;

            int peakTickSquareWidth;

            // Tick size is the tick area's length divided by NUM_TICKS (51), rounded, minus the
            // gap. Example: a 510 px tall area gives 10 − 1 = 9 px ticks with 1 px gaps.
            if (isVertical)
                peakTickSquareWidth = (int)Math.Round((double)bounds.TickDrawBounds.Height() / ChannelStripConstants.NUM_TICKS) - ChannelStripConstants.TICK_MARGIN;
            else
                peakTickSquareWidth = (int)Math.Round((double)bounds.TickDrawBounds.Width() / ChannelStripConstants.NUM_TICKS) - ChannelStripConstants.TICK_MARGIN;

            if (peakOnlyDecayTimer > 0)
                peakOnlyDecayTimer--;

            // With the int.MaxValue hold time this timer never runs down, so the dot stays until a
            // new peak or ClearPeaks resets it.
            if (peakDotDecayTimer > 0 && unitlessPeakHoldTime != int.MaxValue)
                peakDotDecayTimer--;

            // Meter.Peak counts unlit ticks from the top, so the lit count is NUM_TICKS − Peak,
            // clamped to 0..51. Example: Peak 11 gives 40 lit ticks, and Peak 51, as set by
            // ClearPeaks, gives none.
            int peakTickCount = ChannelStripConstants.MAX_DB_SIX_SERIES - ChannelStripConstants.MIN_DB_SIX_SERIES + 1 - Meter.Peak;

            if (peakTickCount >= ChannelStripConstants.NUM_TICKS) peakTickCount = ChannelStripConstants.NUM_TICKS;
            else if (peakTickCount < 0) peakTickCount = 0;


            if (peakDotEnabled)
            {
                // Once the hold has run out, the dot falls one tick per expiry. A peak at or above
                // the dot moves the dot there and restarts the hold, and it resets the decay rate
                // to 800 ms, which is 8 draws.
                if (peakDotSegment > 0 && peakDotDecayTimer == 0)
                {
                    peakDotSegment--;
                }

                if (peakTickCount < peakDotSegment) { }
                else
                {
                    peakDotSegment = peakTickCount;

                    peakDotDecayTimer = GetDisplayTimeValue(unitlessPeakHoldTime);

                    peakDotDecayRate = GetDisplayTimeValue(ChannelStripConstants.PEAK_DOT_DECAY_RATE);
                }
            }
            else
            {
                peakDotSegment = 0;
            }


            // Each expiry halves the refill. After the hold ends the dot drops, then waits 4, 2
            // and 1 draws between drops, and from then on it drops on every draw because the rate
            // has reached 0.
            if (peakDotDecayTimer == 0)
            {
                peakDotDecayRate /= 2;

                peakDotDecayTimer = peakDotDecayRate;
            }

            // VU uses the same reversed scale as Peak.
            int VUTickCount = ChannelStripConstants.MAX_DB_SIX_SERIES - ChannelStripConstants.MIN_DB_SIX_SERIES + 1 - Meter.VU;

            if (VUTickCount >= ChannelStripConstants.NUM_TICKS) VUTickCount = ChannelStripConstants.NUM_TICKS;
            else if (VUTickCount < 0) VUTickCount = 0;


            if (peakOnly)
            {
                // The refill is 100 ms, which is one draw, so the peak-only bar falls one tick per
                // draw and jumps straight up to any higher peak.
                if (peakOnlySegment > 0 && peakOnlyDecayTimer == 0)
                {
                    peakOnlySegment--;

                    peakOnlyDecayTimer = GetDisplayTimeValue(ChannelStripConstants.PEAK_ONLY_DECAY_RATE);
                }

                if (peakTickCount < peakOnlySegment) { }
                else
                {
                    peakOnlySegment = peakTickCount;

                    peakOnlyDecayTimer = GetDisplayTimeValue(ChannelStripConstants.PEAK_ONLY_DECAY_RATE);
                }
            }
            else
            {
                peakOnlySegment = 0;
            }


            if (peakOnly)
            {
                // In peak-only mode the bar shows the decaying peak instead of the VU level.
                VUTickCount = peakOnlySegment;
            }

            // Blacks out every tick from index VUTickCount upward, leaving the lower VUTickCount
            // ticks showing the background. Example: bottom 510, 9 px ticks, 1 px gaps and 40 lit
            // ticks put the mask's lower edge at 510 − 40·10 = 110. Nothing is masked when all 51
            // ticks are lit.
            if (VUTickCount < ChannelStripConstants.NUM_TICKS)
            {
                paint.SetStyle(Paint.Style.Fill);
                paint.Color = Color.Black;
                if (isVertical)
                {
                    int top = bounds.TickDrawBounds.Bottom - peakTickSquareWidth -
                              (VUTickCount * (peakTickSquareWidth + ChannelStripConstants.TICK_MARGIN));

                    canvas.DrawRect(new Rect(bounds.TickDrawBounds.Left, bounds.TickDrawBounds.Top,
                        bounds.TickDrawBounds.Right, (top + peakTickSquareWidth)), paint);
                }
                else
                {
                    // Horizontal strips fill from the left, so the mask starts after the lit ticks
                    // and runs to the right edge.
                    int left = bounds.TickDrawBounds.Left +
                               (VUTickCount * (peakTickSquareWidth + ChannelStripConstants.TICK_MARGIN));

                    canvas.DrawRect(new Rect(left, bounds.TickDrawBounds.Top, bounds.TickDrawBounds.Right,
                        bounds.TickDrawBounds.Bottom), paint);
                }
            }

            if (peakDotEnabled && peakDotSegment > 0)
            {
                // The dot sits on the topmost held tick, at index segment − 1. val places that
                // index on the −30..20 scale and is drawn only above −30, so a dot on the lowest
                // tick never shows.
                int finalPeakTicks = peakDotSegment - 1;

                float val = finalPeakTicks + ChannelStripConstants.MIN_DB_SIX_SERIES;

                if (val > ChannelStripConstants.MIN_DB_SIX_SERIES)
                {
                    paint.SetStyle(Paint.Style.Fill);

                    // Values of 8 and above are red, 0 to 7 orange and below 0 green; e.g. 40 held
                    // ticks give index 39, val 9, red.
                    if (val >= 8)
                        paint.Color = ChannelStripConstants.METER_RED;
                    else if (val >= 0)
                        paint.Color = ChannelStripConstants.METER_ORANGE;
                    else
                        paint.Color = ChannelStripConstants.METER_GREEN;

                    int fill;
                    if (isVertical)
                    {
                        // Same tick geometry as the mask, covering only the one tick.
                        fill = bounds.TickDrawBounds.Bottom - peakTickSquareWidth - (finalPeakTicks *
                                                                                     (peakTickSquareWidth +
                                                                                      ChannelStripConstants
                                                                                          .TICK_MARGIN));
                        canvas.DrawRect(new Rect(bounds.TickDrawBounds.Left, fill, bounds.TickDrawBounds.Right,
                            fill + peakTickSquareWidth), paint);
                    }
                    else
                    {
                        fill = bounds.TickDrawBounds.Left +
                               (finalPeakTicks * (peakTickSquareWidth + ChannelStripConstants.TICK_MARGIN));
                        canvas.DrawRect(new Rect(fill, bounds.TickDrawBounds.Top, fill + peakTickSquareWidth,
                            bounds.TickDrawBounds.Bottom), paint);
                    }
                }
            }
        }

        /// <summary>
        /// Priority order: disabled is black, the blue-meter flag gives blue, armed is red, not
        /// armable is dark gray, and anything else is gray. Playback then turns it green unless the
        /// track is armed while recording.
        /// </summary>
        public void ColorArmBox()
        {
            Color color;

            if (!Meter.Enabled)
                color = Color.Black;
            else if (Meter.DispExtras.HasFlag(MeterSpecialDisplayInfo.BLUE_METER))
                color = Color.Blue;
            else if (Meter.Armed)
                color = Color.Red;
            else if (!Meter.Armable)
                color = Color.DarkGray;
            else
                color = Color.Gray;

            if (Meter.Playback)
                if (!IsRecording || !Meter.Armed)
                    color = Color.Green;

            // An armed playback track during play or pause gets a green frame around a red core.
            // Setting _ButtonColor to Transparent builds this drawable only once and makes the
            // plain color be reapplied when the state ends.
            if (Meter.Armed && Meter.Playback && IsPlayingOrPaused)
            {
                if (_ButtonColor != Color.Transparent)
                {
                    ShapeDrawable background = new ShapeDrawable(new Android.Graphics.Drawables.Shapes.RectShape());
                    background.Paint.Color = Color.Green;

                    ShapeDrawable core = new ShapeDrawable(new Android.Graphics.Drawables.Shapes.RectShape());
                    core.Paint.Color = Color.Red;

                    Drawable[] layers = { background, core };

                    LayerDrawable ldrawable = new LayerDrawable(layers);

                    int inset = 2;

                    // Insets only the red layer by 2 px on every side, leaving a 2 px green
                    // border.
                    ldrawable.SetLayerInset(1, inset, inset, inset, inset);

                    enableButton.Background = ldrawable;
                }

                _ButtonColor = Color.Transparent;
            }
            else if (_ButtonColor != color)
            {
                // Reached only when the wanted color differs from the last one set.
                enableButton.SetBackgroundColor(color);

                _ButtonColor = color;
            }
        }

        public void DrawLimiter(Canvas canvas)
        {
            // Bit 7 of Meter.Extra lights the limiter bar.
            if ((Meter.Extra & (1 << 7)) != 0)
            {
                paint.Color = ChannelStripConstants.METER_YELLOW;
                paint.SetStyle(Paint.Style.Fill);
                canvas.DrawRect(bounds.LimiterBounds, paint);
            }
        }

        public AutoMixerMode mixMode;

        /// <summary>
        /// Draws the auto-mix indicator as two half discs, sized by bits 1–3 of Meter.Extra for the
        /// left half and bits 4–6 for the right; nothing is drawn when no auto-mix rectangle was
        /// laid out.
        /// </summary>
        public void DrawAutomixMixAssist(Canvas canvas)
        {
            if (bounds.AutoMixBounds.IsEmpty) return;
            // Modes outside the switch keep this transparent, so the fills are invisible while the
            // white outlines still show.
            Color circleColor = Color.Transparent;
            switch (mixMode)
            {
                case AutoMixerMode.MixAssist:
                    circleColor = Color.Green;
                    break;
                case AutoMixerMode.DuganAutoMix:
                    circleColor = Color.Magenta;
                    break;
            }

            paint.Color = circleColor;
            paint.SetStyle(Paint.Style.Stroke);
            // Replaces all paint flags with anti-aliasing, and the setting stays on the shared
            // paint for later draws.
            paint.Flags = PaintFlags.AntiAlias;
            paint.StrokeWidth = ChannelStripConstants.STROKE_WIDTH;
            // Each side of the arc's oval is pulled in by 10% of the auto-mix width.
            int strokeWidthMargin = (int)(bounds.AutoMixBounds.Width() * 0.1);

            // Example: Extra 0x48 gives primary (0x48 >> 1) & 7 = 4 and secondary (0x48 >> 4) & 7
            // = 4.
            byte PrimarySpread = (byte)((Meter.Extra >> 1) & 0x7);
            byte SecondarySpread = (byte)((Meter.Extra >> 4) & 0x7);

            // draws primary DSP
            float primaryRatio;
            // Spread codes map to a share of the full radius: 2 gives 1, 3 gives 0.9, 4 gives
            // 0.75, 5 and 7 give 0.5, 6 gives 0.35, and 0 and 1 give 0.
            switch (PrimarySpread)
            {
                case 0x06:
                    primaryRatio = (float)0.35;
                    break;
                case 0x05:
                    primaryRatio = (float)(1 - 0.5);
                    break;
                case 0x04:
                    primaryRatio = (float)(1 - 0.25);
                    break;
                case 0x03:
                    primaryRatio = (float)(1 - 0.1);
                    break;
                case 0x02:
                    primaryRatio = (float)(1 - 0);
                    break;
                case 0x01:
                    primaryRatio = (float)(1 - 1);
                    break;
                case 0x00:
                    primaryRatio = 0;
                    break;
                default:
                    primaryRatio = (float)(1 - 0.5);
                    break;
            }

            float secondaryRatio;
            // Same mapping for the right-hand half.
            switch (SecondarySpread)
            {
                case 0x06:
                    secondaryRatio = (float)0.35;
                    break;
                case 0x05:
                    secondaryRatio = (float)(1 - 0.5);
                    break;
                case 0x04:
                    secondaryRatio = (float)(1 - 0.25);
                    break;
                case 0x03:
                    secondaryRatio = (float)(1 - 0.1);
                    break;
                case 0x02:
                    secondaryRatio = (float)(1 - 0);
                    break;
                case 0x01:
                    secondaryRatio = (float)(1 - 1);
                    break;
                case 0x00:
                    secondaryRatio = 0;
                    break;
                default:
                    secondaryRatio = (float)(1 - 0.5);
                    break;
            }


            // The full radius is half the smaller side; e.g. a 20×20 box gives 10, and spread 4
            // then fills a 7 px radius.
            int inclR = (int)(Math.Min(bounds.AutoMixBounds.Width(), bounds.AutoMixBounds.Height()) / 2.0);
            if (PrimarySpread > 0)
            {
                paint.SetStyle(Paint.Style.FillAndStroke);
                paint.Color = circleColor;
                var r = (int)(inclR * primaryRatio);
                // Sweeping 180° from 90° runs clockwise from the bottom, through the left, to the
                // top; FillAndStroke without the center fills the half disc up to its chord.
                canvas.DrawArc(
                    bounds.AutoMixBounds.CenterX() - r + strokeWidthMargin,
                    bounds.AutoMixBounds.CenterY() - r + strokeWidthMargin,
                    bounds.AutoMixBounds.CenterX() + r - strokeWidthMargin + paint.StrokeWidth / 2.0f,
                    bounds.AutoMixBounds.CenterY() + r - strokeWidthMargin + paint.StrokeWidth / 2.0f,
                    90, 180,
                    false, paint
                );

                // Spread 2 already fills the full radius, so the white full-size outline is added
                // only for the other codes; spread 1, with a zero fill, shows just the outline.
                if (PrimarySpread != 0x02)
                {
                    paint.Color = Color.White;
                    paint.SetStyle(Paint.Style.Stroke);
                    // Draw the full extent as a line arc:
                    canvas.DrawArc(
                        bounds.AutoMixBounds.CenterX() - inclR + strokeWidthMargin,
                        bounds.AutoMixBounds.CenterY() - inclR + strokeWidthMargin,
                        bounds.AutoMixBounds.CenterX() + inclR - strokeWidthMargin + paint.StrokeWidth / 2.0f,
                        bounds.AutoMixBounds.CenterY() + inclR - strokeWidthMargin + paint.StrokeWidth / 2.0f,
                        90, 180,
                        false, paint
                    );
                }
            }

            if (SecondarySpread > 0)
            {
                paint.SetStyle(Paint.Style.FillAndStroke);
                paint.Color = circleColor;
                var r = (int)(inclR * secondaryRatio);
                // The 182° sweep from −91° covers the right half, overlapping one degree past the
                // top and the bottom.
                canvas.DrawArc(
                    bounds.AutoMixBounds.CenterX() - r + strokeWidthMargin,
                    bounds.AutoMixBounds.CenterY() - r + strokeWidthMargin,
                    bounds.AutoMixBounds.CenterX() + r - strokeWidthMargin + paint.StrokeWidth / 2.0f,
                    bounds.AutoMixBounds.CenterY() + r - strokeWidthMargin + paint.StrokeWidth / 2.0f,
                    -91, 182,
                    false, paint
                );
                if (SecondarySpread != 0x02)
                {
                    paint.Color = Color.White;
                    paint.SetStyle(Paint.Style.Stroke);
                    // Draw the full extent as a line arc:
                    canvas.DrawArc(
                        bounds.AutoMixBounds.CenterX() - inclR + strokeWidthMargin,
                        bounds.AutoMixBounds.CenterY() - inclR + strokeWidthMargin,
                        bounds.AutoMixBounds.CenterX() + inclR - strokeWidthMargin + paint.StrokeWidth / 2.0f,
                        bounds.AutoMixBounds.CenterY() + inclR - strokeWidthMargin + paint.StrokeWidth / 2.0f,
                        -91, 182,
                        false, paint
                    );
                }
            }
        }
        void OnTrackClick(object sender, EventArgs e)
        {
            // Only the name button is collapsed; a later layout places it over the meter again.
            if (!isValid)
                trackNameButton.Layout(0, 0, 0, 0);

            // Raised only when renaming is allowed and the meter is nameable; the arm permission
            // travels with the event.
            if (userAllowedToNameTrack && Meter.Nameable)
            {
                TrackEdited(this, new TrackEditedArgs("event", Meter, userAllowedToArm));
            }
        }

        void OnArmClick()
        {
            // The request carries the meter's type, index and link state.
            if (userAllowedToArm && Meter.Armable && Meter.Enabled && metersViewModel != null)
            {
                metersViewModel.ToggleTrackArm(Meter.Type, Meter.index, Meter.Linked);
            }
        }

        public void ClearPeaks()
        {
            // Resets the meter to no lit ticks (51 − 51 = 0) and clears the Extra bits, turning
            // off the limiter and auto-mix indicators. It also drops both held peaks but leaves
            // the peak-only timer and the dot decay rate as they are.
            Meter.VU = (byte)ChannelStripConstants.NUM_TICKS;

            Meter.Peak = (byte)ChannelStripConstants.NUM_TICKS;

            Meter.Extra = 0;

            peakDotDecayTimer = 0;

            peakDotSegment = 0;

            peakOnlySegment = 0;
        }

        private static int GetDisplayTimeValue(int time)
        {
            // Integer division at METER_DISPLAY_TIME ms per draw: 800 ms becomes 8 draws, 150 ms
            // becomes 1, and anything under 100 ms becomes 0.
            return time / ChannelStripConstants.METER_DISPLAY_TIME;
        }

        private bool IsPlayingOrPaused
        {
            get
            {
                // Stays false when the app state has no transport view model.
                bool isPlayingOrPaused = false;

                if (Models.AppState.Instance.TransportViewModel != null)
                {
                    isPlayingOrPaused = Models.AppState.Instance.TransportViewModel.TransportStatus.IsPlaying() || Models.AppState.Instance.TransportViewModel.TransportStatus.IsPaused();
                }

                return isPlayingOrPaused;
            }
        }

        private bool IsRecording
        {
            get
            {
                // Stays false when the app state has no transport view model.
                bool isRecording = false;

                if (Models.AppState.Instance.TransportViewModel != null)
                {
                    isRecording = Models.AppState.Instance.TransportViewModel.TransportStatus.IsRecording();
                }

                return isRecording;
            }
        }

    }

    /// <summary>
    /// Holds the tick scale, colors and sizes used by the strip; the dp-based sizes are converted
    /// to pixels on first read and then cached for the life of the process.
    /// </summary>
    public class ChannelStripConstants
    {
        public static int DB_LABEL_MAX_NUM_LABELS = 6;

        public static Color METER_RED = new Color(255, 0, 0);

        public static Color METER_GREEN = new Color(0, 255, 0);

        public static Color METER_ORANGE = new Color(255, 153, 0);

        public static Color METER_YELLOW = new Color(255, 255, 0);

        public static Color METER_BLUE = new Color(0, 0, 255);

        //
        // Styling constants
        //

        public static int ENABLE_HEIGHT
        {
            get
            {
                if (_enable_height == null)
                {
                    // Example: at display density 2, a phone gets 4.2 dp × 2 = 8.4, truncated to 8
                    // px.
                    _enable_height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, Tablet() ? 6 : 4.2f, Android.App.Application.Context.Resources.DisplayMetrics);
                }

                return (int)_enable_height;
            }
        }

        public static int LIMITER_HEIGHT
        {
            get
            {
                if (_limiter_height == null)
                {
                    // 1.8 dp on tablets and 1.2 dp otherwise, converted and cached the same way.
                    _limiter_height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, Tablet() ? 1.8f : 1.2f, Android.App.Application.Context.Resources.DisplayMetrics);
                }

                return (int)_limiter_height;
            }
        }


        public static int AUTOMIX_HEIGHT
        {
            get
            {
                if (_automix_height == null)
                {
                    _automix_height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 7, Android.App.Application.Context.Resources.DisplayMetrics);
                }

                return (int)_automix_height;
            }
        }

        public static int MARGIN_TICK_LIMIT
        {
            get
            {
                if (_tick_limit == null)
                {
                    _tick_limit = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1.5f, Android.App.Application.Context.Resources.DisplayMetrics);
                }

                return (int)_tick_limit;
            }
        }

        //
        // Private member variables
        //

        private static int? _enable_height = null;

        private static int? _limiter_height = null;

        private static int? _automix_height = null;

        private static int? _tick_limit = null;

        public static int DB_LABEL_TICK_LENGTH = 4;

        public static int DB_LABEL_TICK_WIDTH = 2;

        public static int TICK_MARGIN = 1;

        public static int VERTICAL_METER_Y_OFFSET = 5;

        public static int DB_LABEL_FONT_SIZE = 9;

        public static int FONT_PT_TRACK_NAME_MAX = 26;

        public static int MAX_DB_SIX_SERIES = 20;

        public static int MIN_DB_SIX_SERIES = -30;

        public static int MAX_DB_MIX_PRE = 0;

        public static int MIN_DB_MIX_PRE = -50;

        /// <summary>
        /// Must stay declared after the two bounds it uses, because static initializers run in text
        /// order; it evaluates to 20 − (−30) + 1 = 51 ticks, one per step of the scale.
        /// </summary>
        public static int NUM_TICKS = MAX_DB_SIX_SERIES - MIN_DB_SIX_SERIES + 1;

        /// <summary>
        /// Assumed interval between draws, used as the divisor that turns millisecond times into
        /// draw counts.
        /// </summary>
        public static int METER_DISPLAY_TIME = 100; // ms

        public static int PEAK_ONLY_DECAY_RATE = 100; // ms

        public static int MIN_PEAK_DOT_HOLD_TIME = 500; // ms

        public static int PEAK_DOT_DECAY_RATE = 800; // ms

        public static int MARGIN_FRAME = 4;

        public static int STROKE_WIDTH = 2;

        public static int MARGIN_METER_ENABLE = 4;
    }
}
