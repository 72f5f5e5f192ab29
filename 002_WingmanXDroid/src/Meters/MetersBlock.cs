/*
 * Lays out and draws a panel of level-meter channel strips with dB scale labels around them, and a
 * track-name edit field that appears only while a name is being edited. The view models supply the
 * meters and settings. OnUpdateMeterLayout assigns meters to strips, sets their permissions and
 * flags a background rebuild. OnUpdateMeters only refreshes display settings and redraws. OnLayout
 * then places strips either as one stack of horizontal rows or as horizontal rows above a row of
 * vertical columns, sharing one cached background bitmap per orientation. DisablePage, the editing
 * flag and the connection state decide which children draw, and a vertical swipe pages through
 * meters.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using WingmanX.Models;
using WingmanX.Models.CLink;
using WingmanX.Models.Meters;
using WingmanX.Models.Transport;
using WingmanX.Droid.Utilities;
using WingmanX.ViewModels;
using Android.Widget;

namespace WingmanX.Droid.Meters
{
    public class MetersBlock : ViewGroup, IDrawingDisableable, ITrackNameEditor
    {
        #region Member Variables
        /// <summary>
        /// Both strip arrays are filled once in Initialize and never resized, so a slot with no
        /// meter is kept but marked invalid and moved off screen rather than removed.
        /// </summary>
        private ChannelStrip[] HorizontalStrips = new ChannelStrip[MeterConstants.MAX_NUM_METERS_DISPLAYED_HORIZ];
        private ChannelStrip[] VerticalStrips = new ChannelStrip[MeterConstants.MAX_NUM_METERS_DISPLAYED_VERT];

        private DbLabelStrip topDbLabel;
        private DbLabelStrip rightDbLabel;
        private DbLabelStrip bottomDbLabel;
        private DbLabelStrip leftDbLabel;
        
        /// <summary>
        /// Built once in Initialize but made a child only while editing, when the
        /// IsEditingTrackName setter adds it and removes it again afterwards.
        /// </summary>
        private TrackEditField trackEditField;

        /// <summary>
        /// Starts true, so nothing is laid out or drawn until DisablePage is set to false.
        /// </summary>
        private bool _disabelPage = true;

        /// <summary>
        /// Shared by every strip of that orientation through strip.backgroundBitmap. It is rebuilt
        /// and disposed by the layout code and disposed when the page is disabled.
        /// </summary>
        private Bitmap VerticalChannelStripBackgroundBitmap;
        private Bitmap HorizontalChannelStripBackgroundBitmap;

        public bool horizontalOnlyConfiguration;
        private bool _isEditingName = false;

        /// <summary>
        /// Set by OnUpdateMeterLayout and by a page swipe, cleared after a rebuild. While false,
        /// layout reuses the cached bitmaps and does not reposition the strips.
        /// </summary>
        private bool updateMeterBackground = true;
        /// <summary>
        /// Passed to every background-bitmap rebuild of its orientation; the same instance is
        /// reused each time.
        /// </summary>
        private BoundsArgs _VerticalBackgroundBitmapBounds = new BoundsArgs();
        private BoundsArgs _HorizontalBackgroundBitmapBounds = new BoundsArgs();

        /// <summary>
        /// Reused across layouts to avoid allocating a Rect per pass; LayoutNormalConfig also
        /// shifts its Left edge to centre the vertical strips.
        /// </summary>
        private Rect stripArea = new Rect();
        
        /// <summary>
        /// Not a count of valid strips but one past the last valid index, so meters [A, null, B]
        /// give 3. Layout multiplies by the index, which keeps the gap for the null slot.
        /// </summary>
        int numHorizontalStrips = 0;
        int numVerticalStrips = 0;

		/// <summary>
		/// True only when automix is on and at least one vertical meter is an input meter. It
		/// drives the strips' mix mode, the side labels' automix flag and the vertical background
		/// bitmap.
		/// </summary>
		bool verticalMetersHaveMixBubbles = false;
		#endregion

		#region ITrackNameEditor Implementation
		/// <summary>
		/// Setting either value always leaves editing mode. Setting true also reruns
		/// OnUpdateMeterLayout, so metersViewModel must be assigned before the page is disabled.
		/// </summary>
		public bool DisablePage
        {
            get
            {
                return _disabelPage;
            }
            set
            {
                _disabelPage = value;
                IsEditingTrackName = false;

                if (value)
                {
                    OnUpdateMeterLayout(this, new MeterLayoutChangedEventArgs(true));
                }
            }
        }
        /// <summary>
        /// Setting true while already editing does not add the field a second time, and setting
        /// false when not editing skips RemoveView. Only the keyboard is dismissed again. Strip
        /// naming permissions are updated before the child list changes, and the request for a new
        /// layout comes last so the field is placed or cleared.
        /// </summary>
        public bool IsEditingTrackName
        {
            get
            {
                return _isEditingName;
            }
            set
            {
                PrepareChannelStripsForTrackNameEditingMode(value);

                if (value == false)
                {
                    if (_isEditingName)
                    {
                        this.RemoveView(trackEditField);
                    }

                    trackEditField.KillKeyboard();
                }
                else if (_isEditingName == false)
                {
                    this.AddView(trackEditField);
                }      

                _isEditingName = value;

                RequestLayout();
            }
        }
        #endregion

        #region init
        public MetersBlock(Context context) : base(context)
        {
            Initialize();
        }
        public MetersBlock(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }
        public MetersBlock(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        /// <summary>
        /// Children are added in this order and drawn in child order, so strips sit under the dB
        /// labels. The edit field, added later, draws above both.
        /// </summary>
        private void Initialize()
        {
            for (int i = 0; i < MeterConstants.MAX_NUM_METERS_DISPLAYED_HORIZ; i++)
            {
                HorizontalStrips[i] = new ChannelStrip(Context, false);
                AddView(HorizontalStrips[i]);

                HorizontalStrips[i].TrackEdited += OnTrackNameEdit;
            }
            for (int i = 0; i < MeterConstants.MAX_NUM_METERS_DISPLAYED_VERT; i++)
            {
                VerticalStrips[i] = new ChannelStrip(Context, true);
                AddView(VerticalStrips[i]);

                VerticalStrips[i].TrackEdited += OnTrackNameEdit;
            }

            // vertical db label strips
            leftDbLabel = new DbLabelStrip(Context, GravityFlags.Left);
            // Each label is told which edge it belongs to through its gravity. The layout methods
            // decide which labels are valid and visible.
            AddView(leftDbLabel);

            // horizontal db label strips
            topDbLabel = new DbLabelStrip(Context, GravityFlags.Top);
            AddView(topDbLabel);

            // vertial db label strips
            rightDbLabel = new DbLabelStrip(Context, GravityFlags.Right);
            AddView(rightDbLabel);

            // horizontal db label strip
            bottomDbLabel = new DbLabelStrip(Context, GravityFlags.Bottom);
            AddView(bottomDbLabel);

            // The field gets this block as an argument but is not added as a child here.
            trackEditField = new TrackEditField(Context, this);
        }
        #endregion

        #region external functionality
        /// <summary>
        /// Full update after the meter set or layout changes. It recomputes the mix-bubble flag
        /// first, because UpdateStripLayoutProperties reads it for mixMode. Then it rebinds each
        /// strip's meter, runs the layout properties before the display properties so the finer
        /// permissions win, and requests a layout of every child and of the block.
        /// </summary>
        public void OnUpdateMeterLayout(object sender, MeterLayoutChangedEventArgs e)
        {
            updateMeterBackground = true;

            // Only the vertical meters are checked, yet the result also sets mixMode on the
            // horizontal strips below.
            verticalMetersHaveMixBubbles = DoMetersNeedMixBubbles(metersViewModel.VerticalMeters);
            
            numHorizontalStrips = 0;
            for (int i = 0; i < HorizontalStrips.Length; i++)
            {
                ChannelStrip strip = HorizontalStrips[i];
                Meter meter = metersViewModel.HorizontalMeters[i];

                strip.isValid = meter != null;

                if (strip.isValid)
                {
                    numHorizontalStrips = i + 1;
                    UpdateStripLayoutProperties(strip, meter, e.clearPeaks);
                    UpdateStripDisplayProperties(strip, meter);
                    strip.RequestLayout();
                }
            }

            numVerticalStrips = 0;
            for (int i = 0; i < VerticalStrips.Length; i++)
            {
                ChannelStrip strip = VerticalStrips[i];
                Meter meter = metersViewModel.VerticalMeters[i];

                strip.isValid = meter != null;

                if (strip.isValid)
                {
                    numVerticalStrips = i + 1;
                    UpdateStripLayoutProperties(strip, meter, e.clearPeaks);
                    UpdateStripDisplayProperties(strip, meter);
                    strip.RequestLayout();
                }
            }

            leftDbLabel.RequestLayout();
            topDbLabel.RequestLayout();
            rightDbLabel.RequestLayout();
            bottomDbLabel.RequestLayout();
            RequestLayout();
        }

        /// <summary>
        /// Frequent refresh path that changes no layout. It keeps each strip's bound meter,
        /// reapplies ballistics, peak hold and permissions, and invalidates strips so they redraw
        /// with current levels. The strip counts are still recomputed so a meter appearing or
        /// vanishing updates isValid.
        /// </summary>
        public void OnUpdateMeters(object sender, EventArgs e)
        {
            numHorizontalStrips = 0;
            for (int i = 0; i < HorizontalStrips.Length; i++)
            {
                ChannelStrip strip = HorizontalStrips[i];
                Meter meter = metersViewModel.HorizontalMeters[i];

                strip.isValid = meter != null;

                if (strip.isValid)
                {
                    numHorizontalStrips = i + 1;
                    
                    UpdateStripDisplayProperties(strip, meter);
                    strip.Invalidate();
                }
            }

            numVerticalStrips = 0;
            for (int i = 0; i < VerticalStrips.Length; i++)
            {
                ChannelStrip strip = VerticalStrips[i];
                Meter meter = metersViewModel.VerticalMeters[i];

                strip.isValid = meter != null;

                if (strip.isValid)
                {
                    numVerticalStrips = i + 1;
                    
                    UpdateStripDisplayProperties(strip, meter);
                    strip.Invalidate();
                }
            }

            Invalidate();
            trackEditField.Invalidate();
        }
        #endregion

		/// <summary>
		/// Sets coarse permissions: naming, name visibility and arming are allowed only on a tablet
		/// or in the horizontal-only layout. UpdateStripDisplayProperties narrows them right after.
		/// </summary>
		void UpdateStripLayoutProperties(ChannelStrip strip, Meter meter, bool clearPeaks)
        {
            strip.Meter = meter;

            if (clearPeaks)
                strip.ClearPeaks();

            strip.userAllowedToNameTrack = WingmanX.Droid.Utilities.DisplayUtils.Tablet() || horizontalOnlyConfiguration;
            strip.trackNameVisible = WingmanX.Droid.Utilities.DisplayUtils.Tablet() || horizontalOnlyConfiguration;
            strip.userAllowedToArm = WingmanX.Droid.Utilities.DisplayUtils.Tablet() || horizontalOnlyConfiguration;
            strip.mixMode = verticalMetersHaveMixBubbles ? userSettingsViewModel.autoMixerMode : AutoMixerMode.Off;
        }

        /// <summary>
        /// Maps the peak-hold setting to a duration. 5 gives Int32.MaxValue and 6 gives 0. Any
        /// other value n gives (n + 1) times BALLISTICS_MULTIPLER_MS_GLOBAL, so setting 2 yields
        /// three multiples.
        /// </summary>
        void UpdateStripDisplayProperties(ChannelStrip strip, Meter meter)
        {
            strip.ballistic = userSettingsViewModel.meterBallistics;

            int ms = 0;

            switch (userSettingsViewModel.meterPeakHoldTime)
            {
                case 5:
                    ms = Int32.MaxValue;
                    break;
                case 6:
                    ms = 0;
                    break;
                default:
                    ms = (userSettingsViewModel.meterPeakHoldTime + 1) * MeterConstants.BALLISTICS_MULTIPLER_MS_GLOBAL;
                    break;
            }

            strip.unitlessPeakHoldTime = ms;

            var isTabletOrHorizontalOnlyConfiguration = WingmanX.Droid.Utilities.DisplayUtils.Tablet() || horizontalOnlyConfiguration;

            // Naming is also blocked while another name is being edited and when the settings do
            // not enable editable track names.
            strip.userAllowedToNameTrack = isTabletOrHorizontalOnlyConfiguration &&
                                 !IsEditingTrackName &&
                                 userSettingsViewModel.ChannelFeaturesEnabled.HasFlag(ModeEnabledChannelOptions.TrackNamesEditable);

            // The meters labelled L and R use a different record flag for arming than the other
            // meters. In music mode their names cannot be edited either.
            if (meter.ShortLabel == "L" || meter.ShortLabel == "R")
            {
                strip.userAllowedToArm = isTabletOrHorizontalOnlyConfiguration &&
                                         !IsRecording &&
                                         userSettingsViewModel.RecordFeaturesEnabled.HasFlag(ModeEnabledRecordOptions.LRDisarmableUnlinkable);

                if (userSettingsViewModel.IsInMusicMode)
                {
                    strip.userAllowedToNameTrack = false;
                }

            }
            else
            {
                strip.userAllowedToArm = isTabletOrHorizontalOnlyConfiguration &&
                                         !IsRecording &&
                                         userSettingsViewModel.RecordFeaturesEnabled.HasFlag(ModeEnabledRecordOptions.ISOsArmable);
            }
        }

        /// <summary>
        /// When the block attaches while already connected, it sets the dB label style from the
        /// device type. Later changes arrive through OnConnectionStatusChanged.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            if (ConnectionViewModel != null &&
                ConnectionViewModel.DeviceInfo != null &&
                ConnectionViewModel.ConnectionStatus == ConnectionStatus.Connected)
            {
                leftDbLabel.UseMixPreDBLabels = rightDbLabel.UseMixPreDBLabels = topDbLabel.UseMixPreDBLabels = bottomDbLabel.UseMixPreDBLabels = connectionViewModel.DeviceInfo.IsMixPre();
            }
        }

        #region Draw
        /// <summary>
        /// Takes the full size offered, whatever the spec mode. The children are measured in
        /// OnLayout instead.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int width = MeasureSpec.GetSize(widthMeasureSpec);
            int height = MeasureSpec.GetSize(heightMeasureSpec);

            SetMeasuredDimension(width, height);
        }

        /// <summary>
        /// While disabled, both cached backgrounds are disposed and nothing is placed. The next
        /// enabled layout has null bitmaps and rebuilds them.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (DisablePage)
            {
                if (HorizontalChannelStripBackgroundBitmap != null)
                {
                    HorizontalChannelStripBackgroundBitmap.Dispose();
                    HorizontalChannelStripBackgroundBitmap = null;
                }

                if (VerticalChannelStripBackgroundBitmap != null)
                {
                    VerticalChannelStripBackgroundBitmap.Dispose();
                    VerticalChannelStripBackgroundBitmap = null;
                }

                return;
            }

            if (horizontalOnlyConfiguration)
            {                
                LayoutHorizontalConfig();
            }
            else
            {
                LayoutNormalConfig();
            }
        }

        /// <summary>
        /// Stacks every valid strip, horizontal ones first and then vertical ones, as full-width
        /// rows between a top and a bottom dB label.
        /// </summary>
        private void LayoutHorizontalConfig()
        {
            if (numVerticalStrips + numHorizontalStrips == 0)
                return;

            // Example: 2 horizontal and 3 vertical strips in a 500-pixel-high strip area give 5
            // rows of 100 pixels, and vertical strip 0 starts 200 pixels below the area top. The
            // early return above keeps this division from running with zero strips.
            int totalHorizontalStrips = numHorizontalStrips + numVerticalStrips;

            // determine my size
            Rect meterArea = new Rect(0, 0, Width, Height);

            // strip area
            stripArea.Left = meterArea.Left;
            stripArea.Top = meterArea.Top + MetersBlockConstants.DB_LABEL_WIDTH;
            stripArea.Right = meterArea.Right;
            stripArea.Bottom = meterArea.Bottom - MetersBlockConstants.DB_LABEL_WIDTH;

            // strip height
            int stripHeight = stripArea.Height() / totalHorizontalStrips;

            // horizontal side db labels
            int horizontalSidesDbLabelWidth = stripArea.Width();

            // top Db label
            topDbLabel.Measure(MeasureSpec.MakeMeasureSpec(horizontalSidesDbLabelWidth, MeasureSpecMode.Exactly),
                               MeasureSpec.MakeMeasureSpec(MetersBlockConstants.DB_LABEL_WIDTH, MeasureSpecMode.Exactly));

            // The two DB_LABEL_WIDTH terms cancel, so the label spans from meterArea.Top down one
            // label width, directly above stripArea.
            topDbLabel.Layout(meterArea.Left,
                              meterArea.Top - MetersBlockConstants.DB_LABEL_WIDTH + MetersBlockConstants.DB_LABEL_WIDTH,
                              meterArea.Right,
                              meterArea.Top - MetersBlockConstants.DB_LABEL_WIDTH + 2 * MetersBlockConstants.DB_LABEL_WIDTH);

            topDbLabel.isValid = true;
            
            // bottom Db label
            bottomDbLabel.Measure(MeasureSpec.MakeMeasureSpec(horizontalSidesDbLabelWidth, MeasureSpecMode.Exactly),
                                  MeasureSpec.MakeMeasureSpec(MetersBlockConstants.DB_LABEL_WIDTH, MeasureSpecMode.Exactly));

            bottomDbLabel.Layout(meterArea.Left,
                                 meterArea.Bottom - MetersBlockConstants.DB_LABEL_WIDTH,
                                 meterArea.Right,
                                 meterArea.Bottom);

            bottomDbLabel.isValid = true;
            
            #region track name
            // The edit field is placed over the first strip row, at the top of the strip area.
            if (IsEditingTrackName)
            {
                trackEditField.Measure(MeasureSpec.MakeMeasureSpec(horizontalSidesDbLabelWidth, MeasureSpecMode.Exactly),
                                       MeasureSpec.MakeMeasureSpec(MetersBlockConstants.TRACK_EDIT_VIEW_HEIGHT, MeasureSpecMode.Exactly));

                trackEditField.Layout(stripArea.Left,
                                      stripArea.Top,
                                      stripArea.Right,
                                      stripArea.Top + MetersBlockConstants.TRACK_EDIT_VIEW_HEIGHT);
            }
            #endregion

            // Strips are remeasured and placed only when the background is rebuilt. Between
            // rebuilds they keep their last bounds.
            if (HorizontalChannelStripBackgroundBitmap == null || updateMeterBackground)
            {
                HorizontalChannelStripBackgroundBitmap?.Dispose();
                HorizontalChannelStripBackgroundBitmap = BoundsCalculators.CreateChannelStripBackgroundBitmap(_HorizontalBackgroundBitmapBounds,
                                                                                                              new Rect(0, 0, horizontalSidesDbLabelWidth, stripHeight),
                                                                                                              false,
                                                                                                              WingmanX.Droid.Utilities.DisplayUtils.Tablet(),
                                                                                                              false, new Paint());

                // layout my children
                for (int i = 0; i < HorizontalStrips.Length; i++)
                {
                    ChannelStrip strip = HorizontalStrips[i];

                    if (strip.isValid)
                    {
                        strip.Measure(MeasureSpec.MakeMeasureSpec(horizontalSidesDbLabelWidth, MeasureSpecMode.Exactly),
                                      MeasureSpec.MakeMeasureSpec(stripHeight, MeasureSpecMode.Exactly));

                        strip.Layout(stripArea.Left,
                                     stripArea.Top + i * stripHeight,
                                     stripArea.Right,
                                     stripArea.Top + i * stripHeight + stripHeight);

                        strip.backgroundBitmap = HorizontalChannelStripBackgroundBitmap;
                    }
                    else
                        EnsureStripOffScreen(strip);
                }

                for (int i = 0; i < VerticalStrips.Length; i++)
                {
                    ChannelStrip strip = VerticalStrips[i];

                    if (strip.isValid)
                    {
                        strip.Measure(MeasureSpec.MakeMeasureSpec(horizontalSidesDbLabelWidth, MeasureSpecMode.Exactly),
                                      MeasureSpec.MakeMeasureSpec(stripHeight, MeasureSpecMode.Exactly));

                        // Vertical strips are shifted by numHorizontalStrips rows so they follow
                        // the horizontal ones. They draw with the horizontal background because
                        // they are drawn as rows here.
                        strip.Layout(stripArea.Left,
                                     stripArea.Top + (numHorizontalStrips + i) * stripHeight,
                                     stripArea.Right,
                                     stripArea.Top + (numHorizontalStrips + i) * stripHeight + stripHeight);

                        strip.backgroundBitmap = HorizontalChannelStripBackgroundBitmap;
                    }
                    else
                        EnsureStripOffScreen(strip);
                }

                updateMeterBackground = false;
            }
        }

        /// <summary>
        /// Places the horizontal strips as full-width rows at the top and the vertical strips side
        /// by side below them, with left and right dB labels flanking the vertical strips. The
        /// bottom label is hidden.
        /// </summary>
        private void LayoutNormalConfig()
        {
            bool shouldShowHorizontalMeters = numHorizontalStrips > 0;
            bool shouldShowVerticalMeters = numVerticalStrips > 0;

            // determine my size
            Rect meterArea = new Rect(0, 0, Width, Height);

            // strip area
            stripArea.Left = meterArea.Left + MetersBlockConstants.DB_LABEL_WIDTH;
            stripArea.Top = meterArea.Top + (shouldShowHorizontalMeters ? MetersBlockConstants.DB_LABEL_WIDTH : 0);
            stripArea.Right = meterArea.Right - MetersBlockConstants.DB_LABEL_WIDTH;
            stripArea.Bottom = meterArea.Bottom;

            // strip width
            int stripWidth = numVerticalStrips == 0 ? 0 : stripArea.Width() / numVerticalStrips;
            // Horizontal rows are as tall as one vertical column is wide, capped at
            // HorzMeterMaxHeight. With no vertical strips they take the cap. Whatever height the
            // rows leave becomes wallsHeight, the height of the vertical strips and side labels.
            int stripHeight = numVerticalStrips == 0 ? MetersBlockConstants.HorzMeterMaxHeight : Math.Min(stripWidth, MetersBlockConstants.HorzMeterMaxHeight);

            // leftover space at the bottom to be consumed by db labels and the bottom of leftover vertical meters
            int wallsHeight = stripArea.Height() - (numHorizontalStrips * stripHeight);

            // horizontal side db labels
            int horizontalSidesDbLabelWidth = meterArea.Width();

            // center the vertical strips in the remaining space
            if (shouldShowVerticalMeters)
            {
                // The integer remainder of the column division is split evenly on both sides.
                // Example: a 704-pixel width over 3 strips gives 234-pixel columns with 2 left
                // over, so the strips move right by 1. stripWidth was already computed, so the
                // shift does not change it.
                stripArea.Left += stripArea.Width() % numVerticalStrips / 2;
            }

            // vertical side db labels
            leftDbLabel.isValid = shouldShowVerticalMeters;
            // The side labels cover only the bottom wallsHeight of the block, beside the vertical
            // strips and below the horizontal rows.
            leftDbLabel.Measure(MeasureSpec.MakeMeasureSpec(MetersBlockConstants.DB_LABEL_WIDTH, MeasureSpecMode.Exactly),
                               MeasureSpec.MakeMeasureSpec(wallsHeight, MeasureSpecMode.Exactly));
            leftDbLabel.automixModeShown = verticalMetersHaveMixBubbles;
            leftDbLabel.Layout(meterArea.Left,
                              meterArea.Bottom - wallsHeight,
                              meterArea.Left + MetersBlockConstants.DB_LABEL_WIDTH,
                              meterArea.Bottom);

            // top Db label
            topDbLabel.isValid = shouldShowHorizontalMeters;
            if (shouldShowHorizontalMeters)
            {
                topDbLabel.Measure(MeasureSpec.MakeMeasureSpec(horizontalSidesDbLabelWidth, MeasureSpecMode.Exactly),
                                   MeasureSpec.MakeMeasureSpec(MetersBlockConstants.DB_LABEL_WIDTH, MeasureSpecMode.Exactly));

                topDbLabel.Layout(meterArea.Left,
                                  meterArea.Top,
                                  meterArea.Right,
                                  meterArea.Top + MetersBlockConstants.DB_LABEL_WIDTH);
            }

            // right Db label
            rightDbLabel.isValid = shouldShowVerticalMeters;
            rightDbLabel.Measure(MeasureSpec.MakeMeasureSpec(MetersBlockConstants.DB_LABEL_WIDTH, MeasureSpecMode.Exactly),
                                 MeasureSpec.MakeMeasureSpec(wallsHeight, MeasureSpecMode.Exactly));
            rightDbLabel.automixModeShown = verticalMetersHaveMixBubbles;
            rightDbLabel.Layout(meterArea.Right - MetersBlockConstants.DB_LABEL_WIDTH,
                                meterArea.Bottom - wallsHeight,
                                meterArea.Right,
                                meterArea.Bottom);

            // bottom Db label
            bottomDbLabel.isValid = false;
            
            #region track name
            // In this layout the edit field covers the top of the whole block, over the top label
            // and the first horizontal row.
            if (IsEditingTrackName)
            {
                trackEditField.Measure(MeasureSpec.MakeMeasureSpec(horizontalSidesDbLabelWidth, MeasureSpecMode.Exactly), 
                                       MeasureSpec.MakeMeasureSpec(MetersBlockConstants.TRACK_EDIT_VIEW_HEIGHT, MeasureSpecMode.Exactly));

                trackEditField.Layout(meterArea.Left, 
                                      meterArea.Top, 
                                      meterArea.Right, 
                                      meterArea.Top + MetersBlockConstants.TRACK_EDIT_VIEW_HEIGHT);
            }
            #endregion

            // horizontal strips
            if (shouldShowHorizontalMeters)
            {
                // Horizontal rows use meterArea's full width, so they also span the side label
                // columns.
                if (HorizontalChannelStripBackgroundBitmap == null || updateMeterBackground)
                {
                    HorizontalChannelStripBackgroundBitmap?.Dispose();
                    HorizontalChannelStripBackgroundBitmap = BoundsCalculators.CreateChannelStripBackgroundBitmap(_HorizontalBackgroundBitmapBounds,
                                                                                                                  new Rect(0, 0, horizontalSidesDbLabelWidth, stripHeight),
                                                                                                                  false,
                                                                                                                  WingmanX.Droid.Utilities.DisplayUtils.Tablet(),
                                                                                                                  false, new Paint());

                    // layout my children
                    for (int i = 0; i < HorizontalStrips.Length; i++)
                    {
                        ChannelStrip strip = HorizontalStrips[i];

                        if (strip.isValid)
                        {
                            strip.Measure(MeasureSpec.MakeMeasureSpec(horizontalSidesDbLabelWidth, MeasureSpecMode.Exactly), 
                                          MeasureSpec.MakeMeasureSpec(stripHeight, MeasureSpecMode.Exactly));

                            strip.Layout(meterArea.Left,
                                         stripArea.Top + stripHeight * i,
                                         meterArea.Right,
                                         stripArea.Top + stripHeight * i + stripHeight);

                            strip.backgroundBitmap = HorizontalChannelStripBackgroundBitmap;
                        }
                        else
                            EnsureStripOffScreen(strip);
                    }
                }
            }

            // vertical strips
            if (VerticalChannelStripBackgroundBitmap == null || updateMeterBackground)
            {
                VerticalChannelStripBackgroundBitmap?.Dispose();
                VerticalChannelStripBackgroundBitmap = BoundsCalculators.CreateChannelStripBackgroundBitmap(_VerticalBackgroundBitmapBounds,
                                                                                                            new Rect(0, 0, stripWidth, wallsHeight),
                                                                                                            true,
                                                                                                            WingmanX.Droid.Utilities.DisplayUtils.Tablet(),
                                                                                                            verticalMetersHaveMixBubbles, new Paint());

                // layout my children
                for (int i = 0; i < VerticalStrips.Length; i++)
                {
                    ChannelStrip strip = VerticalStrips[i];

                    if (strip.isValid)
                    {
                        strip.Measure(MeasureSpec.MakeMeasureSpec(stripWidth, MeasureSpecMode.Exactly), 
                                      MeasureSpec.MakeMeasureSpec(wallsHeight, MeasureSpecMode.Exactly));

                        strip.Layout(stripArea.Left + stripWidth * i,
                                     stripArea.Top + (numHorizontalStrips * stripHeight),
                                     stripArea.Left + stripWidth * i + stripWidth,
                                     stripArea.Top + (numHorizontalStrips * stripHeight) + wallsHeight);

                        strip.backgroundBitmap = VerticalChannelStripBackgroundBitmap;
                    }
                    else
                        EnsureStripOffScreen(strip);
                }

                // Cleared only after the vertical pass, so a horizontal rebuild earlier in the
                // same layout still saw the flag set.
                updateMeterBackground = false;
            }
        }

        /// <summary>
        /// Skipping the base call while disabled means no child is drawn at all.
        /// </summary>
        protected override void DispatchDraw(Canvas canvas)
        {
            if (DisablePage)
            {
                return;
            }

            base.DispatchDraw(canvas);
        }

        /// <summary>
        /// Returning false skips drawing that child. This hides strips without meters, labels
        /// marked invalid by layout or by a lost connection, and the edit field whenever editing is
        /// off.
        /// </summary>
        protected override bool DrawChild(Canvas canvas, View child, long drawingTime)
        {
            if (DisablePage)
            {
                return false;
            }

            if (child is ChannelStrip)
            {
                if (((ChannelStrip)child).isValid == false)
                    return false;
            }
            else if (child is DbLabelStrip)
            {
                if (((DbLabelStrip)child).isValid == false)
                    return false;
            }
            else if (child is TrackEditField)
            {
                if (IsEditingTrackName == false)
                    return false;
            }

            return base.DrawChild(canvas, child, drawingTime);
        }

        /// <summary>
        /// A zero-size layout at the origin takes no space; DrawChild also skips invalid strips.
        /// </summary>
        private void EnsureStripOffScreen(ChannelStrip strip)
        {
            strip.Measure(MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Exactly), 
                                          MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Exactly));

            strip.Layout(0, 0, 0, 0);
        }
        #endregion
        #region Touch handling
        /// <summary>
        /// Pixels of vertical travel between touch down and up needed to count as a page swipe.
        /// </summary>
        private const int minSwipeDistance = 80;

        private float touchDownY;

        /// <summary>
        /// A touch below the edit field ends editing, and that same event then goes on through the
        /// swipe check. While editing, events go to the children untouched.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            bool baseIntercept = base.OnInterceptTouchEvent(ev);

            float currentY = ev.GetY();

            if (IsEditingTrackName && currentY > trackEditField.Bottom)
            {
                IsEditingTrackName = false;
            }

            if (IsEditingTrackName)
                return baseIntercept;

            switch (ev.ActionMasked)
            {
                case MotionEventActions.Down:
                    touchDownY = currentY;
                    break;
                case MotionEventActions.Up:
                    {
                        // Screen Y grows downward, so a positive diff is a downward swipe. Down at
                        // 300 and up at 420 gives 120 > 80, which moves back a page. The reverse
                        // moves forward. Returning true intercepts the gesture and flags a
                        // background rebuild for the new page.
                        float diff = currentY - touchDownY;

                        if (diff > minSwipeDistance)
                        {
                            metersViewModel.DecrementMeterPageInView();                           
                            updateMeterBackground = true;
                            return true;
                        }
                        else if (diff < -minSwipeDistance)
                        {
                            metersViewModel.IncrementMeterPageInView();                            
                            updateMeterBackground = true;
                            return true;
                        }
                        break;
                    }
            }

            return baseIntercept;
        }
        #endregion
        
        #region Name editing mode
        /// <summary>
        /// Raised by any strip's TrackEdited event. The field receives the meter, the view model
        /// and the arm permission before editing mode adds it and requests layout.
        /// </summary>
        private void OnTrackNameEdit(object sender, TrackEditedArgs e)
        {
            if (DisablePage)
            {
                return;
            }

            trackEditField.Meter = e.Meter;
            trackEditField.MetersViewModel = metersViewModel;
            trackEditField.userAllowedToArm = e.UserAllowedToArm;
            
            IsEditingTrackName = true;
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Returns false at once when automix is off. Otherwise it returns true on the first
        /// non-null meter of type InputMeters.
        /// </summary>
        private bool DoMetersNeedMixBubbles(Meter[] meters)
        {
            if (userSettingsViewModel.autoMixerMode == AutoMixerMode.Off)
                return false;

            for (int i = 0; i < meters.Length; i++)
            {
                if (meters[i] != null && meters[i].Type == MeterType.InputMeters)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Turns the vertical strips into horizontal rows. Each one's track-name label is removed,
        /// disposed and replaced by a new single-line bold white label with a high elevation.
        /// ForceLayout and Invalidate then mark the block for a fresh layout and redraw.
        /// </summary>
        public void SetToHorizontalConfiguration()
        {
            horizontalOnlyConfiguration = true;

            foreach (var strip in VerticalStrips)
            {
                if (strip != null)
                {
                    strip.isVertical = false;

                    strip.RemoveView(strip.trackNameLabel);
                    strip.trackNameLabel.Dispose();

                    strip.trackNameLabel = new TextView (strip.Context);

                    strip.trackNameLabel.SetTypeface (WingmanX.Droid.Utilities.DisplayUtils.HelveticaBold, TypefaceStyle.Bold);
                    strip.trackNameLabel.SetTextColor (Android.Graphics.Color.White);
                    strip.trackNameLabel.Elevation = 100f;                    
                    strip.trackNameLabel.SetSingleLine (true);

                    strip.AddView(strip.trackNameLabel);
                }
            }
            
            ForceLayout();
            Invalidate();
        }

        /// <summary>
        /// Does nothing on a phone in the normal layout, because naming is not offered there.
        /// Otherwise every strip, valid or not, loses naming while editing and regains it
        /// afterwards.
        /// </summary>
        private void PrepareChannelStripsForTrackNameEditingMode(bool isInEditing)
        {
            if (!WingmanX.Droid.Utilities.DisplayUtils.Tablet() && !horizontalOnlyConfiguration)
                return;

            foreach (ChannelStrip strip in VerticalStrips)
            {
                strip.userAllowedToNameTrack = !isInEditing;
            }

            foreach (ChannelStrip strip in HorizontalStrips)
            {
                strip.userAllowedToNameTrack = !isInEditing;
            }
        }

        #region Event handlers
        /// <summary>
        /// When connected, the label style follows the device type. When disconnected, all four dB
        /// labels are marked invalid so DrawChild hides them until a later layout marks them valid
        /// again. Any status change ends name editing.
        /// </summary>
        public void OnConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            if (connectionViewModel != null && connectionViewModel.ConnectionStatus == ConnectionStatus.Connected)
            {
                leftDbLabel.UseMixPreDBLabels = rightDbLabel.UseMixPreDBLabels = topDbLabel.UseMixPreDBLabels = bottomDbLabel.UseMixPreDBLabels = connectionViewModel.DeviceInfo.IsMixPre();
            }

            if (connectionViewModel != null && connectionViewModel.ConnectionStatus != ConnectionStatus.Connected)
            {
                leftDbLabel.isValid = topDbLabel.isValid = rightDbLabel.isValid = bottomDbLabel.isValid = false;
            }
            
            if (IsEditingTrackName)
            {
                IsEditingTrackName = false;
            }
        }
        #endregion
        #region accessors

        IMeterViewModel metersViewModel;
        /// <summary>
        /// The setter also pushes the view model to every strip, valid or not.
        /// </summary>
        public IMeterViewModel MetersViewModel
        {
            get
            {
                return metersViewModel;
            }
            set
            {
                metersViewModel = value;

                foreach (var strip in HorizontalStrips)
                {
                    strip.metersViewModel = value;
                }

                foreach (var strip in VerticalStrips)
                {
                    strip.metersViewModel = value;
                }
            }
        }

        IUserSettingsViewModel userSettingsViewModel;
        public IUserSettingsViewModel UserSettingsViewModel
        {
            get
            {
                return userSettingsViewModel;
            }
            set
            {
                userSettingsViewModel = value;
			}
        }

        ITakeListViewModel takeListViewModel;
        public ITakeListViewModel TakeListViewModel
        {
            get
            {
                return takeListViewModel;
            }
            set
            {
                takeListViewModel = value;
            }
        }

        IConnectionViewModel connectionViewModel;
        /// <summary>
        /// The handler is removed from the old view model before the new one is stored, so only the
        /// current model calls OnConnectionStatusChanged and it is subscribed once.
        /// </summary>
        public IConnectionViewModel ConnectionViewModel
        {
            get
            {
                return connectionViewModel;
            }
            set
            {
                if (connectionViewModel != null)
                {
                    connectionViewModel.ConnectionStatusChanged -= OnConnectionStatusChanged;
                }

                connectionViewModel = value;

                if (connectionViewModel != null)
                {
                    connectionViewModel.ConnectionStatusChanged += OnConnectionStatusChanged;
                }
            }
        }

        ITransportViewModel transportViewModel;
        public ITransportViewModel TransportViewModel
        {
            get
            {
                return transportViewModel;
            }
            set
            {
                if (transportViewModel == value)
                    return;

                transportViewModel = value;
            }
        }

        /// <summary>
        /// Reports not recording when no transport view model is set. Strips cannot be armed while
        /// this is true.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                return transportViewModel != null ? transportViewModel.TransportStatus.IsRecording() : false;
            }
        }
        #endregion
    }
}
