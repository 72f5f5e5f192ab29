using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using WingmanX.Droid.Utilities;

namespace WingmanX.Droid.HelperViews
{
    /// <summary>
    /// An EditText that gives up its focus and the keyboard when Back is pressed while it is being edited.
    /// BackClickedCallback is told first, so that the owner can drop the edit instead of saving it.
    /// </summary>
    public class UnfocusableEditText : EditText
    {
        /// <summary>
        /// Called when Back is pressed while this field has the focus.
        /// </summary>
        public Action BackClickedCallback;

        public UnfocusableEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Handled before the keyboard sees the key, because the keyboard would otherwise use
            // Back just to close itself.
            if (keyCode == Keycode.Back && IsFocused)
            {
                if (e.Action == KeyEventActions.Down)
                {
                    // The callback runs before focus is cleared, so it can drop the edit before
                    // the focus-loss handling.
                    BackClickedCallback?.Invoke();

                    DisplayUtils.hideSoftKeyboard(Context, this);
                    ClearFocus();
                }
                // The Up event is consumed as well, so Back never reaches the activity while the
                // field has the focus.
                return true;
            }

            return base.OnKeyPreIme(keyCode, e);
        }
    }
}
