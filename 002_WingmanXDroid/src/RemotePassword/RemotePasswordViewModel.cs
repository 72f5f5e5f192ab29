/*
 * Shows the password prompt for a device and turns the typed password into a SHA-1 hash for the
 * caller's callback. With remember on, the hash is stored as Base64 in private shared preferences
 * under the device's serial number, and the callback gets null. With remember off, the callback
 * gets the hash itself. The switch state is kept in the same preferences, read at construction and
 * written on dismissal; GetHashForSN reads stored hashes back.
 */
using System;
using System.Text;


using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;

using WingmanX.Models;
using WingmanX.ViewModels;

using Android.Views;
using Android.Views.Animations;

namespace WingmanX.Droid.RemotePassword
{
    public class RemotePasswordViewModel : IRemotePasswordViewModel
    {
        public MainActivity Activity;
        bool isVisible;

        const int shakeWidth = 15;
        const float shakeDuration = 0.09f;

        DeviceInfo device;
        Action<byte[]> onPasswordEntered;

        const string PW_FILE = "RememberedHashies";
        /// <summary>
        /// SHA-1 digests are 20 bytes; SaveHashForSN stores nothing of any other length.
        /// </summary>
        const int hashLength = 20;
        ISharedPreferences storage;

        const string rememberSwitchKey = "RememberedSwitchies";
        bool rememberedSwitchState;

        readonly IDeviceListViewModel DeviceList;
        RemotePasswordDialog Dialog;

        public RemotePasswordViewModel(MainActivity activity, IDeviceListViewModel deviceList)
        {
            Activity = activity;

            this.DeviceList = deviceList;

            // Storage must be loaded first, since reading the switch state uses it.
            LoadStorage();
            LoadRememberSwitchState();
        }

        public void ShowRemotePasswordUI(DeviceInfo device, Action<byte[]> onOk)
        {
            this.device = device;
            onPasswordEntered = onOk;

            // Keeps an earlier dialog's switch state before a new dialog may replace it.
            if (Dialog != null && Dialog.RememberSwitch != null)
            {
                rememberedSwitchState = Dialog.RememberSwitch.Checked;
            }
            // While visible, the existing dialog is reused and only refilled, so a second request
            // doesn't stack another dialog.
            if (!isVisible)
            {
                Dialog = new RemotePasswordDialog(Activity, this, DeviceList);
            }

            // A device named "Pod" gives "Pod requires a password to connect."; the password field
            // is cleared each time.
            Dialog.Prompt.Text = string.Format("{0} requires a password to connect.", device.DisplayName);
            Dialog.PasswordField.Text = string.Empty;
            Dialog.RememberSwitch.Checked = rememberedSwitchState;
            Dialog.Show();

            isVisible = true;

            // Focus password and pop up keyboard.
            Dialog.PasswordField.RequestFocus();
            WingmanX.Droid.Utilities.DisplayUtils.showSoftKeyboard(Dialog.Context, Dialog.PasswordField);
        }

        public void DismissRemotePasswordUI()
        {
            if (Dialog != null)
            {
                if (Dialog.RememberSwitch != null)
                {
                    rememberedSwitchState = Dialog.RememberSwitch.Checked;
                    // Switch state is saved only here, and written only when it differs from the
                    // stored value.
                    SaveRememberSwitchState();
                }

                Dialog.PasswordField.ClearFocus();
                WingmanX.Droid.Utilities.DisplayUtils.hideSoftKeyboard(Activity, Dialog.CurrentFocus);

                Dialog.Dismiss();
                Dialog.Dispose();
                Dialog = null;
            }
            isVisible = false;
        }

        public void PasswordEntered()
        {
            // If the switch is missing, neither branch runs and the callback is not called.
            if (Dialog.RememberSwitch != null && Dialog.RememberSwitch.Checked)
            {
                // A null field text is hashed as an empty string.
                SaveHashForSN(device.SerialNumber, HashPassword(Dialog.PasswordField?.Text));
                // Call back with no pw, DID reported by key.
                onPasswordEntered(null);
            }
            else if (Dialog.RememberSwitch != null && !Dialog.RememberSwitch.Checked)
            {
                onPasswordEntered(HashPassword(Dialog.PasswordField?.Text));
            }
        }

        public byte[] GetHashForSN(string sn)
        {
            if (sn == null)
            {
                return null;
            }

            if (storage != null)
            {
                // An absent or empty entry means no remembered hash and returns null.
                string hashString = storage.GetString(sn, string.Empty);
                if (string.IsNullOrEmpty(hashString))
                {
                    return null;
                }

                return Convert.FromBase64String(hashString);
            }
            return null;
        }

        void SaveHashForSN(string sn, byte[] hashBytes)
        {
            if (hashBytes != null && hashBytes.Length == hashLength)
            {
                var hash = Convert.ToBase64String(hashBytes);
                // Skips the write when the same hash is already stored for this serial number.
                if (storage.GetString(sn, string.Empty) != hash)
                {
                    var editor = storage.Edit();
                    editor.PutString(sn, hash);
                    editor.Commit();
                }
            }
        }

        void LoadRememberSwitchState()
        {
            // With nothing saved, remember defaults to on.
            rememberedSwitchState = storage.GetBoolean(rememberSwitchKey, true);
        }

        void SaveRememberSwitchState()
        {
            if (storage != null)
            {
                var savedState = storage.GetBoolean(rememberSwitchKey, true);
                if (rememberedSwitchState != savedState)
                {
                    var editor = storage.Edit();
                    editor.PutBoolean(rememberSwitchKey, rememberedSwitchState);
                    editor.Commit();
                }
            }
        }

        void LoadStorage()
        {
            storage = Activity.GetSharedPreferences(PW_FILE, FileCreationMode.Private);
        }

        /// <summary>
        /// Null becomes empty, then the UTF-8 bytes go through SHA-1, giving 20 bytes for any
        /// password length.
        /// </summary>
        byte[] HashPassword(string password)
        {
            if (password == null)
            {
                password = string.Empty;
            }

            byte[] hashBytes = null;

            using (var algo = System.Security.Cryptography.SHA1.Create())
            {
                hashBytes = algo.ComputeHash(Encoding.UTF8.GetBytes(password));
            }

            return hashBytes;
        }

        public void RedrawOnRotate()
        {
        }
    }
}
