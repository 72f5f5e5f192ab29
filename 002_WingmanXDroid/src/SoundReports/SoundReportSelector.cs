/*
 * A dropdown for one sound report field that sends the chosen position to updateSetting, with the
 * field as a setting ID and the position as a byte. A selection is sent only after a finger lift
 * on the spinner. Selections set by code are therefore not sent back.
 */
using System;

using Android.Content;
using Android.Util;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.OS;
using Android.Views;

using WingmanX.Models;
using WingmanX.Models.SoundReports;
using WingmanX.Models.CLink.Packets;

namespace WingmanX.Droid.SoundReports
{
    public class SoundReportSelector : Spinner
    {
        bool updateDevice;

        // Forward changes to settings list.
        Action<CLSettingsListID, byte> updateSetting;
        SoundReportFields field;

        public SoundReportSelector(Context context, SoundReportFields field, string[] data, Action<CLSettingsListID, byte> updateSetting) :
            base(context, SpinnerMode.Dropdown)
        {            
            Adapter = new SoundReportArrayAdapter(context, data);
            this.SetBackgroundColor(DroidApp.lightPrimary);
            SetPopupBackgroundDrawable(new ColorDrawable(Color.DimGray));
            SetGravity(GravityFlags.CenterVertical);

            this.updateSetting = updateSetting;
            this.field = field;
            this.Tag = (int)field;
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Handlers are hooked while attached and removed on detach, so reattaching never adds
            // duplicate subscriptions.
            ItemSelected += OnItemSelected;
            Touch += OnTouch;
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            ItemSelected -= OnItemSelected;
            Touch -= OnTouch;
        }

        // Coordinate selections with touching so the app isn't updating the device as a result
        // of touches *Before* we've closed the spinner.  Failure to do so results in a completely
        // confused UI.
        void OnItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            if (updateDevice && updateSetting != null)
            {
                // The value sent is the position as a byte, so choosing the fourth entry sends 3.
                updateSetting((CLSettingsListID)field, (byte)SelectedItemPosition);
            }
            // The flag is cleared after every selection, so each later send needs a fresh touch.
            updateDevice = false;
        }

        void OnTouch(object sender, Android.Views.View.TouchEventArgs e)
        {
            if (e.Event.Action == MotionEventActions.Up)
            {
                updateDevice = true;
            }
            // Leaving the event unhandled lets the spinner process the touch and open or close as
            // usual.
            e.Handled = false;
        }
    }
}
