/*
 * Asks for a device's password, with a prompt line, a password field and a remember switch that
 * the view model fills and reads. Ok hands off to the view model's PasswordEntered. Cancel reports
 * a failed connection to the device list, calls the app state's OpenConnection with false, and
 * dismisses the prompt.
 */
using Android.App;
using Android.Widget;
using Android.Views;
using Android.OS;
using Android.Content;
using Android.Graphics;
using Android.Views.InputMethods;

using WingmanX.Models;
using WingmanX.ViewModels;
using WingmanX.Droid.Utilities;

namespace WingmanX.Droid.RemotePassword
{
    public class RemotePasswordDialog : AlertDialog
    {
        private readonly IDeviceListViewModel DeviceList;
        public readonly RemotePasswordViewModel ViewModel;
        public readonly Switch RememberSwitch;
        public readonly EditText PasswordField;
        public readonly TextView Prompt;

        public RemotePasswordDialog(Activity activity, RemotePasswordViewModel viewModel, IDeviceListViewModel deviceList)
            : base(activity, Resource.Style.Theme_EasyConnect_FullScreenDialog)
        {
            this.SetTitle("Password Required");

            // Get rect for sizing.
            Rect previousDisplayFrame = new Rect();
            activity.Window.DecorView.GetWindowVisibleDisplayFrame(previousDisplayFrame);

            // Inflate content view.
            var view = activity.LayoutInflater.Inflate(Resource.Layout.remote_password_content, null);
            // If inflation gives nothing, construction stops here, leaving the controls, view
            // models and buttons unset.
            if (view == null)
            {
                return;
            }

            // Get controls.
            RememberSwitch = view.FindViewById<Switch>(Resource.Id.remote_password_remember_sw);
            PasswordField = view.FindViewById<EditText>(Resource.Id.remote_password_password_et);
            Prompt = view.FindViewById<TextView>(Resource.Id.remote_password_prompt_tv);

            DeviceList = deviceList;
            ViewModel = viewModel;

            SetView(view);

            // The dialog closes only through its two buttons.
            this.SetCancelable(false);

            this.SetButton((int) DialogButtonType.Negative, "Cancel", CloseButtonHandler);
            this.SetButton((int) DialogButtonType.Positive, "Ok", SubmitPw);
        }

        void CloseButtonHandler(object sender, DialogClickEventArgs e)
        {
            // The device list clears its connect and identify state as a failure first. The view
            // model's dismissal then saves the switch state and closes this dialog.
            DeviceList.OnConnectionComplete(false);
            AppState.Instance.OpenConnection(false);
            ViewModel.DismissRemotePasswordUI();
        }

        void SubmitPw(object sender, DialogClickEventArgs e)
        {
            ViewModel.PasswordEntered();
        }
    }
}
