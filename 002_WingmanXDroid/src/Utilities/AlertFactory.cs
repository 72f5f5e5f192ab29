using Android.App;

namespace WingmanX.Droid.Utilities
{
    /// <summary>
    /// Builds the app's simple message dialogs.
    /// </summary>
    public static class AlertFactory
    {
        /// <summary>
        /// A dialog with a title, a message and an OK button that closes it.
        /// </summary>
        public static AlertDialog CreateWithOk(Activity activity, string title, string message)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(activity);
            // SetCancelable(false) keeps the back key and outside taps from closing the dialog, so
            // only OK, whose empty handler just dismisses it, closes it.
            builder.SetTitle(title)
                   .SetMessage(message)
                   .SetCancelable(false)
                   .SetPositiveButton("OK", delegate { });

            return builder.Create();
        }
    }
}
