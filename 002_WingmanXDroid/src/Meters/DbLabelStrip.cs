/*
 * Lays out and draws a dB scale beside a meter: white tick marks with numeric labels plus a fixed
 * "Lim" label, stacked vertically for Left/Right placement or horizontally for Top/Bottom.
 * Initialize creates the limiter label and a pool of tick TextViews as children. OnLayout fills
 * the shared bounds through BoundsCalculators, places the limiter label, then gives six dB values
 * to tick labels 0–5. DispatchDraw paints a tick at each of the same six values before the
 * children draw. Both passes get positions from calculateTickLocation, which reads bounds and
 * tickSize, and those are only set during layout.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using WingmanX.Droid.Utilities;

namespace WingmanX.Droid.Meters
{
	public class DbLabelStrip : ViewGroup
	{
		/// <summary>
		/// Passed to BoundsCalculators on every layout, so it can change where ticks and the
		/// limiter sit.
		/// </summary>
		public bool automixModeShown = false;
		public bool shortenEnable = false;
		/// <summary>
		/// Selects the dB set (0 to -50 instead of 20 to -30) and the minimum constant used to
		/// place each tick.
		/// </summary>
		public bool UseMixPreDBLabels = false;

		/// <summary>
		/// The attribute-based constructors below always start as a Left, vertical strip.
		/// </summary>
		public DbLabelStrip(Context context, GravityFlags location) : base(context) {
			Initialize(location);
		}
		public DbLabelStrip(Context context, IAttributeSet attrs) : base(context, attrs) {
			Initialize(GravityFlags.Left);
		}
		public DbLabelStrip(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
			Initialize(GravityFlags.Left);
		}

		/// <summary>
		/// Gates only drawing; layout still runs while this is false.
		/// </summary>
		public bool isValid { get; set; }
		public bool isVertical { get; set; }
		public GravityFlags Location { get; set; } = GravityFlags.Left;
		public int labelAutomixIndicatorSize { get; set; }
		/// <summary>
		/// Filled in place on each OnLayout and read afterwards by tick placement and drawing.
		/// </summary>
		BoundsArgs bounds = new BoundsArgs();

		/// <summary>
		/// Pixel length of one tick slot minus TICK_MARGIN, recomputed on each LayoutTickAtDb call.
		/// </summary>
		int tickSize;
		Paint paint = new Paint();

		TextView LimiterLabel;
		TextView[] tickLabels;

		void Initialize(GravityFlags loc) {
			// Any value containing Left or Right counts as vertical, but the switch below matches
			// only the four exact values, so a combined value leaves the limiter gravity at its
			// default.
			isVertical = (loc.HasFlag(GravityFlags.Left) || loc.HasFlag(GravityFlags.Right));
			Location = loc;

			// Limiter label
			LimiterLabel = new TextView(Context);
			LimiterLabel.SetText("Lim", TextView.BufferType.Normal);
			LimiterLabel.SetTextColor(Color.White);
			LimiterLabel.SetTextSize(ComplexUnitType.Px, (int)(MetersBlockConstants.DB_LABEL_WIDTH * 0.35));

			switch (Location) {
				case GravityFlags.Left:
					LimiterLabel.Gravity = GravityFlags.Right | GravityFlags.Top;
					break;
				case GravityFlags.Right:
					LimiterLabel.Gravity = GravityFlags.Left | GravityFlags.Top;
					break;
				case GravityFlags.Bottom:
					LimiterLabel.Gravity = GravityFlags.Center | GravityFlags.Bottom;
					break;
				case GravityFlags.Top:
					LimiterLabel.Gravity = GravityFlags.Right | GravityFlags.Top;
					break;
			}

			AddView(LimiterLabel);

			// Sized to the maximum label count, though OnLayout fills only indices 0 to 5.
			tickLabels = new TextView[ChannelStripConstants.DB_LABEL_MAX_NUM_LABELS];
			for (int i = 0; i < ChannelStripConstants.DB_LABEL_MAX_NUM_LABELS; i++)  {
				tickLabels[i] = new TextView(Context);
				tickLabels[i].SetTextColor(Color.White);
				// A Left strip aligns text to its end, toward the meter; Right and horizontal
				// strips align to the start.
				tickLabels[i].TextAlignment = Location == GravityFlags.Right ? TextAlignment.ViewStart : Location == GravityFlags.Left ? TextAlignment.ViewEnd : TextAlignment.ViewStart;
				tickLabels[i].SetTextSize(ComplexUnitType.Px, (int)(MetersBlockConstants.DB_LABEL_WIDTH * 0.45));
				tickLabels[i].Gravity = GravityFlags.Center;
				AddView(tickLabels[i]);
			}
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) {
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			// Takes the parent's sizes whatever the spec mode; children are placed in OnLayout
			// without a measure pass here.
			int nWidth = MeasureSpec.GetSize(widthMeasureSpec);
			int nHeight = MeasureSpec.GetSize(heightMeasureSpec);

			SetMeasuredDimension(nWidth, nHeight);
		}

		protected override void OnLayout(bool changed, int l, int t, int r, int b) {
			// Local coordinates with the origin at this view's top-left corner.
			Rect rect = new Rect(0, 0, r - l, b - t);

			BoundsCalculators.CalculateBounds(bounds, rect, isVertical, false, false, DisplayUtils.Tablet(), automixModeShown);

			// layout the limiter, which won't change...
			if (isVertical) {
				// Vertical: the label spans the full width and is 1.2 × text size tall, starting
				// at the limiter bounds' top.
				LimiterLabel.Measure(
					MeasureSpec.MakeMeasureSpec(rect.Width(), MeasureSpecMode.Exactly),
					MeasureSpec.MakeMeasureSpec((int)(LimiterLabel.TextSize * 1.2), MeasureSpecMode.Exactly));
				LimiterLabel.Layout(rect.Left, bounds.LimiterBounds.Top, rect.Right, bounds.LimiterBounds.Top + (int)(LimiterLabel.TextSize * 1.2));
			} else {
				// Horizontal: a box 2.5 × text size wide whose right edge meets
				// LimiterBounds.Right. With a text size of 14 this gives 35 × 16 px.
				LimiterLabel.Measure(MeasureSpec.MakeMeasureSpec((int)(2.5 * LimiterLabel.TextSize), MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec((int)(LimiterLabel.TextSize * 1.2), MeasureSpecMode.Exactly));
				// A Top strip pins the label to its bottom edge, next to the meter; otherwise it
				// pins to the top edge.
				if (Location == GravityFlags.Top) {
					LimiterLabel.Layout(bounds.LimiterBounds.Right - (int)(2.5 * LimiterLabel.TextSize), rect.Bottom - (int)(LimiterLabel.TextSize * 1.2), bounds.LimiterBounds.Right, rect.Bottom);
				} else {
					LimiterLabel.Layout(bounds.LimiterBounds.Right - (int)(2.5 * LimiterLabel.TextSize), rect.Top, bounds.LimiterBounds.Right, rect.Top + (int)(LimiterLabel.TextSize * 1.2));
				}
			}

			// These value and index pairs must stay in step with the lists in DispatchDraw so that
			// labels sit beside their ticks.
			if (UseMixPreDBLabels) {
				LayoutTickAtDb(0, 0, rect);
				LayoutTickAtDb(-12, 1, rect);
				LayoutTickAtDb(-20, 2, rect);
				LayoutTickAtDb(-30, 3, rect);
				LayoutTickAtDb(-40, 4, rect);
				LayoutTickAtDb(-50, 5, rect);
			} else {
				LayoutTickAtDb(20, 0, rect);
				LayoutTickAtDb(8, 1, rect);
				LayoutTickAtDb(0, 2, rect);
				LayoutTickAtDb(-10, 3, rect);
				LayoutTickAtDb(-20, 4, rect);
				LayoutTickAtDb(-30, 5, rect);
			}
		}

		public void LayoutTickAtDb(int db, int index, Rect rc) {
			if (index > tickLabels.Length) {
				throw new ArgumentException("The index of DB label to draw is greater than the number of DB labels... PROGRAMMER ERROR");
			}
			if (isVertical) {
				// Slot pitch comes from the tick area divided evenly. For example, a 300 px area
				// with NUM_TICKS of 50 gives round(6.0) = 6, minus TICK_MARGIN.
				tickSize = (int)Math.Round((double)bounds.TickDrawBounds.Height() / ChannelStripConstants.NUM_TICKS) - ChannelStripConstants.TICK_MARGIN;
			} else {
				tickSize = (int)Math.Round((double)bounds.TickDrawBounds.Width() / ChannelStripConstants.NUM_TICKS) - ChannelStripConstants.TICK_MARGIN;
			}

			int pos = calculateTickLocation(db);
			TextView tv = tickLabels[index];
			tv.Text = db.ToString();
			if (isVertical) {
				// The label is centred on pos, with 4 px extra above. DB_LABEL_TICK_LENGTH + 6 px
				// is left free on the meter side for the tick.
				tv.Layout(rc.Left + (Location == GravityFlags.Left ? 0 : ChannelStripConstants.DB_LABEL_TICK_LENGTH + 6), pos - (int)tv.TextSize / 2 - 4, rc.Right - ( (Location == GravityFlags.Left)  ? ChannelStripConstants.DB_LABEL_TICK_LENGTH + 6 : 0), pos + (int)tv.TextSize / 2);
			} else {
				if (Location == GravityFlags.Top) {
					// The box is 2 × text size wide, centred on pos, and rests on the tick area's
					// bottom, above the tick drawn there.
					tv.Layout(pos - (int)tv.TextSize, (int)(bounds.TickDrawBounds.Bottom - ChannelStripConstants.DB_LABEL_TICK_LENGTH - 1.4 * tv.TextSize), pos + (int)tv.TextSize, bounds.TickDrawBounds.Bottom);
				} else {
					// For a Bottom strip the label starts just below the tick length and is 1.4 ×
					// text size tall.
					tv.Layout(pos - (int)tv.TextSize, ChannelStripConstants.DB_LABEL_TICK_LENGTH, pos + (int)tv.TextSize, (int)(ChannelStripConstants.DB_LABEL_TICK_LENGTH + 1.4 * tv.TextSize));
				}
			}
		}

		int calculateTickLocation(int db) {
			int dbLoc = 0;

			if (UseMixPreDBLabels) {
				// dbLoc counts one-dB slots above the scale minimum. For example, with a minimum
				// of -60, -20 dB gives 40.
				dbLoc = -1 * (ChannelStripConstants.MIN_DB_MIX_PRE - db);
			} else {
				dbLoc = -1 * (ChannelStripConstants.MIN_DB_SIX_SERIES - db);
			}

			if (isVertical) {
				// Counts upward from the bottom of the tick area, one pitch (tickSize + margin)
				// per dB.
				return bounds.TickDrawBounds.Bottom - ChannelStripConstants.TICK_MARGIN - dbLoc * (tickSize + ChannelStripConstants.TICK_MARGIN) - tickSize + ChannelStripConstants.DB_LABEL_TICK_WIDTH * 2;
			} else {
				// Counts rightward from the left edge, aiming at the slot centre less half the
				// tick width.
				return bounds.TickDrawBounds.Left + ChannelStripConstants.TICK_MARGIN + dbLoc * (tickSize + ChannelStripConstants.TICK_MARGIN) + tickSize / 2 - ChannelStripConstants.DB_LABEL_TICK_WIDTH / 2;
			}
		}

		protected override void DispatchDraw(Canvas canvas) {
			// Nothing is painted, children included, until isValid is set.
			if (!isValid) {
				return;
			}

			if (UseMixPreDBLabels) {
				DrawTick(0, canvas);
				DrawTick(-12, canvas);
				DrawTick(-20, canvas);
				DrawTick(-30, canvas);
				DrawTick(-40, canvas);
				DrawTick(-50, canvas);
			} else {
				DrawTick(20, canvas);
				DrawTick(8, canvas);
				DrawTick(0, canvas);
				DrawTick(-10, canvas);
				DrawTick(-20, canvas);
				DrawTick(-30, canvas);
			}
			// Ticks are painted first so the child labels draw over them.
			base.DispatchDraw(canvas);
		}

		void DrawTick(int db, Canvas canvas) {
			paint.Color = Color.White;
			paint.SetStyle(Paint.Style.FillAndStroke);


			Rect r = new Rect();
			int pos = calculateTickLocation(db);

			// Each tick hugs the strip edge facing the meter. Its thickness is centred on pos, and
			// integer halving drops a pixel for odd widths: a width of 3 spans pos-1 to pos+1.
			switch (Location) {
				case GravityFlags.Left:
					r.Left = canvas.ClipBounds.Right - ChannelStripConstants.DB_LABEL_TICK_LENGTH;
					r.Top = pos - ChannelStripConstants.DB_LABEL_TICK_WIDTH / 2;
					r.Right = canvas.ClipBounds.Right;
					r.Bottom = pos + ChannelStripConstants.DB_LABEL_TICK_WIDTH / 2;
					break;
				case GravityFlags.Top:
					r.Left = pos - ChannelStripConstants.DB_LABEL_TICK_WIDTH / 2;
					r.Top = canvas.ClipBounds.Bottom - ChannelStripConstants.DB_LABEL_TICK_LENGTH;
					r.Right = pos + ChannelStripConstants.DB_LABEL_TICK_WIDTH / 2;
					r.Bottom = canvas.ClipBounds.Bottom;
					break;
				case GravityFlags.Right:
					r.Left = canvas.ClipBounds.Left;
					r.Top = pos - ChannelStripConstants.DB_LABEL_TICK_WIDTH / 2;
					r.Right = canvas.ClipBounds.Left + ChannelStripConstants.DB_LABEL_TICK_LENGTH;
					r.Bottom = pos + ChannelStripConstants.DB_LABEL_TICK_WIDTH / 2;
					break;
				case GravityFlags.Bottom:
					r.Left = pos - ChannelStripConstants.DB_LABEL_TICK_WIDTH / 2;
					r.Top = canvas.ClipBounds.Top;
					r.Right = pos + ChannelStripConstants.DB_LABEL_TICK_WIDTH / 2;
					r.Bottom = canvas.ClipBounds.Top + ChannelStripConstants.DB_LABEL_TICK_LENGTH;
					break;
			}
			canvas.DrawRect(r, paint);
		}
	}
}
