using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace WingmanX.Droid.HelperViews
{
    /// <summary>
    /// A TextView whose text runs upwards (rotated by -90 degrees): the track names of vertical channel strips.
    /// </summary>
    public class VerticalTextView : TextView
    {
        public VerticalTextView(Context context) : base(context)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // measure as a horizontal text, then swap the sides
            base.OnMeasure(heightMeasureSpec, widthMeasureSpec);
            // The base class was measured with the width and height specs swapped, so its measured
            // width is the text length. Swapping back makes the view narrow and tall.
            SetMeasuredDimension(MeasuredHeight, MeasuredWidth);
        }

        protected override void OnDraw(Canvas canvas)
        {
            Paint paint = new Paint();
            paint.Color = new Color(CurrentTextColor);
            paint.TextSize = TextSize;
            paint.SetTypeface(Typeface);
            paint.Flags = PaintFlags.AntiAlias;

            canvas.Save();
            // Moving the origin to the bottom-left and rotating -90° makes x run upward and y run
            // rightward. The text therefore reads bottom to top.
            canvas.Translate(0, Height);
            canvas.Rotate(-90);
            // x starts after the bottom padding. Ascent is negative, so subtracting it places the
            // top of the glyphs at the left padding.
            canvas.DrawText(Text, PaddingBottom, PaddingLeft - paint.Ascent(), paint);
            canvas.Restore();
        }
    }
}
