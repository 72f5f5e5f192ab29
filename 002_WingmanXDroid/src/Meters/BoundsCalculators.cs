using System;
using Android.Graphics;

namespace WingmanX.Droid.Meters
{
	/// <summary>
	/// Static helpers that split one channel strip rectangle into the auto-mix, enable, meter,
	/// limiter and tick areas, and paint the strip background.
	/// </summary>
	public class BoundsCalculators
	{
		/// <summary>
		/// Writes every rect of bounds in place. The order matters: auto-mix and enable come before
		/// meter, meter before limiter, and limiter before ticks, because each later rect is
		/// measured from an earlier one.
		/// </summary>
		public static void CalculateBounds(BoundsArgs bounds, Rect rect, bool isVertical, bool LinkedLeft, bool LinkedRight, bool isTablet, bool hasAutoMixBubbles)
		{
			if (isVertical) {
				// Array is vertical
				if (!hasAutoMixBubbles) {
					// A zero-size rect at the top-left corner means the meter starts right at
					// rect.Top plus one frame margin.
					bounds.AutoMixBounds.Left = rect.Left;
					bounds.AutoMixBounds.Top = rect.Top;
					bounds.AutoMixBounds.Right = rect.Left;
					bounds.AutoMixBounds.Bottom = rect.Top;
				} else {
					bounds.AutoMixBounds.Left = rect.Left;
					bounds.AutoMixBounds.Top = rect.Top;
					bounds.AutoMixBounds.Right = rect.Right;
					bounds.AutoMixBounds.Bottom = rect.Top + ChannelStripConstants.AUTOMIX_HEIGHT;
				}

				bounds.EnableBounds.Left = rect.Left;
				// If the track isn't linked and it's NOT left linked, make some space so it doesn't look like a combo button would
				if (!LinkedLeft) {
					bounds.EnableBounds.Left += ChannelStripConstants.MARGIN_FRAME + ChannelStripConstants.STROKE_WIDTH;
				}

				// On phones the enable box is lifted by two frame margins off the bottom edge. On
				// tablets it sits flush.
				bounds.EnableBounds.Top = rect.Bottom - (isTablet ? 0 : 2) * ChannelStripConstants.MARGIN_FRAME - ChannelStripConstants.ENABLE_HEIGHT;
				bounds.EnableBounds.Right = rect.Right;
				// If the track isn't linked and it's NOT right linked, make some space so it doesn't look like a combo button would
				if (!LinkedRight) {
					bounds.EnableBounds.Right -= ChannelStripConstants.MARGIN_FRAME + ChannelStripConstants.STROKE_WIDTH + 1;
				}

				bounds.EnableBounds.Bottom = rect.Bottom - (isTablet ? 0 : 1) - ChannelStripConstants.STROKE_WIDTH;

				bounds.MeterBounds.Left = rect.Left + ChannelStripConstants.MARGIN_FRAME;
				bounds.MeterBounds.Top = bounds.AutoMixBounds.Bottom + ChannelStripConstants.MARGIN_FRAME;
				bounds.MeterBounds.Right = rect.Right - ChannelStripConstants.MARGIN_FRAME - ChannelStripConstants.STROKE_WIDTH;
				bounds.MeterBounds.Bottom = bounds.EnableBounds.Top - ChannelStripConstants.MARGIN_FRAME - ChannelStripConstants.STROKE_WIDTH;

				bounds.LimiterBounds.Left = bounds.MeterBounds.Left + ChannelStripConstants.MARGIN_FRAME;
				bounds.LimiterBounds.Top = bounds.MeterBounds.Top + ChannelStripConstants.MARGIN_FRAME;
				bounds.LimiterBounds.Right = bounds.MeterBounds.Right - ChannelStripConstants.MARGIN_FRAME;
				bounds.LimiterBounds.Bottom = bounds.MeterBounds.Top + ChannelStripConstants.MARGIN_FRAME + ChannelStripConstants.LIMITER_HEIGHT;

				bounds.TickDrawBounds.Left = bounds.MeterBounds.Left + ChannelStripConstants.MARGIN_FRAME;
				bounds.TickDrawBounds.Top = bounds.LimiterBounds.Bottom + ChannelStripConstants.MARGIN_TICK_LIMIT;
				bounds.TickDrawBounds.Right = bounds.MeterBounds.Right - ChannelStripConstants.MARGIN_FRAME;
				bounds.TickDrawBounds.Bottom = bounds.MeterBounds.Bottom - ChannelStripConstants.MARGIN_FRAME;
				// This is so janky... make sure it doesn't mess it up too much if changed on the future. This is so that
				// the ticks are all starting at known, even intervals, so we can put the labels in known places
				bounds.TickDrawBounds.Top = bounds.TickDrawBounds.Top + bounds.TickDrawBounds.Height() % ChannelStripConstants.NUM_TICKS;
			} else {
				// Array is horizontal
				bounds.AutoMixBounds.Left = rect.Left;
				bounds.AutoMixBounds.Top = rect.Top;
				// The horizontal layout always has an empty auto-mix area, whatever
				// hasAutoMixBubbles says.
				bounds.AutoMixBounds.Right = rect.Left;
				bounds.AutoMixBounds.Bottom = rect.Top;

				bounds.EnableBounds.Left = rect.Left + ChannelStripConstants.MARGIN_FRAME;
				bounds.EnableBounds.Top = rect.Top;
				// If the track isn't linked and it's NOT left linked, make some space so it doesn't look like a combo button would
				if (!LinkedLeft) {
					// The strip is rotated here, so the left and right link spacing is applied to
					// the top and bottom.
					bounds.EnableBounds.Top += ChannelStripConstants.MARGIN_FRAME + ChannelStripConstants.STROKE_WIDTH;
				}
				bounds.EnableBounds.Right = rect.Left + ChannelStripConstants.MARGIN_FRAME + ChannelStripConstants.ENABLE_HEIGHT;
				bounds.EnableBounds.Bottom = rect.Bottom;
				// If the track isn't linked and it's NOT right linked, make some space so it doesn't look like a combo button would
				if (!LinkedRight) {
					bounds.EnableBounds.Bottom -= ChannelStripConstants.MARGIN_FRAME + ChannelStripConstants.STROKE_WIDTH + 1;
				}

				bounds.MeterBounds.Left = bounds.EnableBounds.Right + ChannelStripConstants.MARGIN_FRAME + ChannelStripConstants.MARGIN_METER_ENABLE;
				bounds.MeterBounds.Top = rect.Top + ChannelStripConstants.MARGIN_FRAME;
				bounds.MeterBounds.Right = rect.Right - ChannelStripConstants.MARGIN_FRAME - ChannelStripConstants.STROKE_WIDTH;
				bounds.MeterBounds.Bottom = rect.Bottom - ChannelStripConstants.MARGIN_FRAME;

				// The limiter is a strip LIMITER_HEIGHT wide at the right end of the meter, and
				// the ticks stop MARGIN_TICK_LIMIT short of it.
				bounds.LimiterBounds.Left = bounds.MeterBounds.Right - ChannelStripConstants.MARGIN_FRAME - ChannelStripConstants.LIMITER_HEIGHT;
				bounds.LimiterBounds.Top = bounds.MeterBounds.Top + ChannelStripConstants.MARGIN_FRAME;
				bounds.LimiterBounds.Right = bounds.MeterBounds.Right - ChannelStripConstants.MARGIN_FRAME;
				bounds.LimiterBounds.Bottom = bounds.MeterBounds.Bottom - ChannelStripConstants.MARGIN_FRAME;

				bounds.TickDrawBounds.Left = bounds.MeterBounds.Left + ChannelStripConstants.MARGIN_FRAME;
				bounds.TickDrawBounds.Top = bounds.MeterBounds.Top + ChannelStripConstants.MARGIN_FRAME;
				bounds.TickDrawBounds.Right = bounds.LimiterBounds.Left - ChannelStripConstants.MARGIN_TICK_LIMIT;
				bounds.TickDrawBounds.Bottom = bounds.MeterBounds.Bottom - ChannelStripConstants.MARGIN_FRAME;

				// This is so janky... make sure it doesn't mess it up too much if changed on the future. This is so that
				// the ticks are all starting at known, even intervals, so we can put the labels in known places
				bounds.TickDrawBounds.Right = bounds.TickDrawBounds.Right - bounds.TickDrawBounds.Width() % ChannelStripConstants.NUM_TICKS;
			}
		}

		/// <summary>
		/// Returns null for a zero-width or zero-height strip, because Bitmap.CreateBitmap rejects
		/// zero dimensions. Bounds are still overwritten as a side effect, always with unlinked
		/// geometry.
		/// </summary>
		public static Bitmap CreateChannelStripBackgroundBitmap(BoundsArgs bounds, Rect stripSize, bool isVertical, bool isTablet, bool automixBubblesShowing, Paint paint)
		{
			if (stripSize.Width() == 0 || stripSize.Height() == 0) {
				return null;
			}

			CalculateBounds(bounds, stripSize, isVertical, false, false, isTablet, automixBubblesShowing);
			Bitmap bitmap = Bitmap.CreateBitmap(stripSize.Width(), stripSize.Height(), Bitmap.Config.Rgb565);
			Canvas canvas = new Canvas(bitmap);
			canvas.DrawColor(Color.Transparent);

			DrawMeterFrame(canvas, bounds, paint);
			DrawColoredBoxes(canvas, bounds, isVertical, paint);

			return bitmap;
		}

		static void DrawMeterFrame(Canvas canvas, BoundsArgs bounds, Paint paint)
		{
			paint.Color = Color.White;
			paint.StrokeWidth = ChannelStripConstants.STROKE_WIDTH;
			paint.SetStyle(Paint.Style.Stroke);
			canvas.DrawRect(bounds.MeterBounds, paint);
		}

		/// <summary>
		/// Fills one colored box per tick inside the tick drawing bounds.
		/// </summary>
		static void DrawColoredBoxes(Canvas canvas, BoundsArgs bounds, bool isVertical, Paint paint)
		{
			int tickSize;
			if (isVertical) {
				// Because the tick span was trimmed to a multiple of NUM_TICKS, this division is
				// exact. Each tick then fills tickSize pixels plus TICK_MARGIN of gap: for
				// example, 200 pixels, 20 ticks and a margin of 2 give a tickSize of 8 and a step
				// of 10.
				tickSize = (int)Math.Round((double)bounds.TickDrawBounds.Height() / ChannelStripConstants.NUM_TICKS) - ChannelStripConstants.TICK_MARGIN;
			} else {
				tickSize = (int)Math.Round((double)bounds.TickDrawBounds.Width() / ChannelStripConstants.NUM_TICKS) - ChannelStripConstants.TICK_MARGIN;
			}

			for (int i = 0; i < ChannelStripConstants.NUM_TICKS; i++) {
				// Tick i stands for i + MIN_DB_SIX_SERIES dB. Values below 0 are green, 0 up to 8
				// orange, and 8 or more red.
				float db = i + ChannelStripConstants.MIN_DB_SIX_SERIES;

				paint.SetStyle(Paint.Style.Fill);
				if (db >= 8) {
					paint.Color = ChannelStripConstants.METER_RED;
				} else if (db >= 0) {
					paint.Color = ChannelStripConstants.METER_ORANGE;
				} else {
					paint.Color = ChannelStripConstants.METER_GREEN;
				}

				if (isVertical) {
					// Vertical ticks stack upward, with tick 0 at the bottom. Horizontal ticks run
					// left to right.
					int ticktop = bounds.TickDrawBounds.Bottom - tickSize - i * (tickSize + ChannelStripConstants.TICK_MARGIN);
					canvas.DrawRect(new Rect(bounds.TickDrawBounds.Left, ticktop, bounds.TickDrawBounds.Right, ticktop + tickSize), paint);
				} else {
					int tickleft = bounds.TickDrawBounds.Left + i * (tickSize + ChannelStripConstants.TICK_MARGIN);
					canvas.DrawRect(new Rect(tickleft, bounds.TickDrawBounds.Top, tickleft + tickSize, bounds.TickDrawBounds.Bottom), paint);
				}
			}
		}
	}
}
