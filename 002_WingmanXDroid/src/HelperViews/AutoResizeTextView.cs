using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace WingmanX.Droid.HelperViews
{
    /// <summary>
    /// A TextView that, when NeedsResize is set, shrinks its text so that it fits on one line in its width.
    /// The text never grows beyond the size it had when NeedsResize was set.
    /// </summary>
    public class AutoResizeTextView : TextView
    {
        /// <summary>
        /// Shrinking stops at this size even if the text still does not fit.
        /// </summary>
        private const float MinTextSize = 8; // px

        private bool needsResize;
        private float maxTextSize;

        // what the current size was fitted to
        private string fittedText;
        private int fittedWidth;

        public AutoResizeTextView(Context context) : base(context)
        {
        }

        public AutoResizeTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool NeedsResize
        {
            get { return needsResize; }
            set
            {
                needsResize = value;
                if (value)
                {
                    // The size at this moment becomes the ceiling; clearing fittedText forces a
                    // refit on the next layout.
                    maxTextSize = TextSize;
                    fittedText = null;
                    RequestLayout();
                }
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            FitText(right - left);
        }

        protected override void OnDraw(Canvas canvas)
        {
            // the text changes between layouts (timecode)
            FitText(Width);
            base.OnDraw(canvas);
        }

        private void FitText(int width)
        {
            if (!needsResize)
            {
                return;
            }

            string text = Text;
            int availableWidth = width - PaddingLeft - PaddingRight;
            // Empty text or no room leaves the size unchanged and records no fit.
            if (string.IsNullOrEmpty(text) || availableWidth <= 0)
            {
                return;
            }
            // Skips the measuring loop when neither the text nor the width has changed since the
            // last fit.
            if (text == fittedText && width == fittedWidth)
            {
                return;
            }

            Paint paint = new Paint();
            paint.SetTypeface(Typeface);

            // Always starts from the ceiling, so text that got shorter can grow back up to it.
            // Steps of 1 px, e.g. 40, 39, 38 and so on, until it fits or reaches 8.
            float size = maxTextSize;
            paint.TextSize = size;
            while (size > MinTextSize && paint.MeasureText(text) > availableWidth)
            {
                size -= 1;
                paint.TextSize = size;
            }

            fittedText = text;
            fittedWidth = width;

            // A changed size brings another layout and draw; the cached text and width make that
            // pass return early.
            if (size != TextSize)
            {
                SetTextSize(ComplexUnitType.Px, size);
            }
        }
    }
}
