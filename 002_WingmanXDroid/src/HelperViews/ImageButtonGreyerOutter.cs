using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace WingmanX.Droid.HelperViews
{
    /// <summary>
    /// Enables an image button, or disables it and greys its image out.
    /// </summary>
    public static class ImageButtonGreyerOutter
    {
        public static void SetImageButtonEnabled(Context context, bool enabled, ImageButton button, int drawableRes)
        {
            button.Enabled = enabled;
            // The image is set again on every call, so the filter applies to the given drawable.
            button.SetImageResource(drawableRes);

            if (enabled)
            {
                button.ClearColorFilter();
            }
            else
            {
                // Multiplying by grey darkens every colour channel, e.g. white becomes grey, while
                // transparent pixels stay transparent.
                button.SetColorFilter(Color.Gray, PorterDuff.Mode.Multiply);
            }
        }
    }
}
