using System;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Locations;
using Android.Preferences;

using WingmanX.Models;
using WingmanX.ViewModels;

using WingmanX.Droid.Utilities;

namespace WingmanX.Droid.DeviceList
{
    /// <summary>
    /// Drives the device list dialog: which device is being identified or connected to, and the
    /// location services prompt.
    /// </summary>
    public class DeviceListViewModel : IDeviceListViewModel
    {
        IList<DeviceInfo> _availableDevices;
        bool locationEnableIsShowing;
        readonly string _suppressLocationPopUpKey = "SuppressLocationPopUp";
        bool showLocationEnablePopupAfterDevicesFound;

        readonly ISharedPreferences _prefs;

		DeviceInfo _deviceToID;
		DeviceInfo _deviceToConnectTo;

		MainActivity _activity;

        DeviceListAdapter Adapter;
        DeviceListDialog Dialog;

        public event EventHandler DeviceListClosed = (sender, e) => { };

		public DeviceListViewModel(MainActivity activity)
		{
			Activity = activity;

            _prefs = PreferenceManager.GetDefaultSharedPreferences(activity);
		}

        public IList<DeviceInfo> AvailableDevices
        {
            get { return _availableDevices; }
            set
            {
                _availableDevices = value;
                RefreshUI();
            }
        }

        public IDeviceConnection DeviceConnection { get; set; }

		public bool DeviceListVisible
		{
			get
			{
				bool visible = false;
				if (Dialog != null)
				{
					visible = Dialog.IsShowing;
				}
				return visible;
			}
		}

		public void ShowDeviceList()
		{
			if (!DeviceListVisible)
			{
				Activity.ShowTransportPage();

				Adapter = new DeviceListAdapter(Activity, this);

				Dialog = new DeviceListDialog(Activity, this);
				Dialog.Adapter = Adapter

;
                Dialog.Show();

                // A location prompt requested while the list was hidden is shown now, on top of
                // the list.
                if (showLocationEnablePopupAfterDevicesFound)
                {
                    showEnableLocationPopup();
                }
            }
		}

        private void showEnableLocationPopup()
        {
            // See if the user asked not to be prompted for location services again.
            if (_prefs.GetBoolean(_suppressLocationPopUpKey, false))
            {
                // The pending prompt is dropped so that showing the list again does not retry it.
                showLocationEnablePopupAfterDevicesFound = false;
                return;
            }

            // Stops ShowEnableLocationPopup from stacking a second prompt until one of the buttons
            // is pressed.
            locationEnableIsShowing = true;

            // Prompt user to enable location services and offer to open the location source settings.
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
            builder.SetTitle("Location Services required to scan for Bluetooth devices");

            // Multiple choice dialog item.  Only member we care about is checkedItems which we use to see if 'suppress changes' is checked
            bool[] checkedItems = new bool[1]; // M = 1, do not change!
            // One label to match the one-element array; both buttons read only checkedItems[0].
            string[] checkItemLabels = { "Don't ask again" };
            builder.SetMultiChoiceItems(checkItemLabels, checkedItems, (sender, e) =>
            {
                checkedItems[e.Which] = e.IsChecked;
            });

            // Enable button pressed opens location services to allow user to enable and closes pop up
            builder.SetPositiveButton("Settings", (sender, e) =>
            {
                // Commit to preferences after this iteration since we're using the above member as a state holder.
                var editor = _prefs.Edit();
                // Both buttons store the checkbox state, which is false when the box was left
                // unchecked.
                editor.PutBoolean(_suppressLocationPopUpKey, checkedItems[0]);
                editor.Apply();

                Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                // The activity is started from the base context rather than from the activity,
                // which needs NewTask.
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.MultipleTask);
                Activity.BaseContext.StartActivity(intent);
                Dialog.Dismiss();
                locationEnableIsShowing = false;
                // Makes the next resume, after the user comes back from the settings, show the
                // device list again.
                DroidApp.Instance.forceShowDeviceListOnActivate = true;
            });

            // Cancel button closes this popup view and returns user to device list
            builder.SetNegativeButton("Cancel", (sender, e) =>
            {
                // Commit to preferences after this iteration since we're using the above member as a state holder.
                var editor = _prefs.Edit();
                editor.PutBoolean(_suppressLocationPopUpKey, checkedItems[0]);
                editor.Apply();
                locationEnableIsShowing = false;
            });

            // Show alert popup to enable location services
            builder.Show();

            // Cleared even though the prompt is still open; locationEnableIsShowing guards against
            // a repeat.
            showLocationEnablePopupAfterDevicesFound = false;
        }

        public void RefreshUI()
        {
            if (DeviceListVisible)
            {
                // The adapter is rebuilt rather than notified, so the list redraws from
                // AvailableDevices and the current identify and connect state.
                Adapter = new DeviceListAdapter(Activity, this);
                Dialog.Adapter = Adapter;
            }
        }

        // Device ID is complete, either received device information or was rejected or whatever.
        public void OnDeviceIdentificationComplete()
        {
            DeviceToID = null;
        }

        // Connection to Device is complete and successful, or failed, or whatever.
        public void OnConnectionComplete(bool connected)
		{
			if(Connecting && connected) // If the device we weren't connecting to connects, we can ignore it.
			{
                CloseDeviceList();
			}
				
			// The connect attempt is over either way; a failed connect also drops a pending
			// identification.
			DeviceToConnectTo = null;
			if(!connected)
			{
				DeviceToID = null;
			}

            // Since this connection callback comes for XID or BT connection and also clears the device..
            AppState.Instance.IdentifyDevice(null, null);
        }

        public void RedrawUIOnRotate()
        {
            if (DeviceListVisible)
            {
                // The dialog and adapter are rebuilt so that they use the current Activity.
                Activity.ShowTransportPage();

                Adapter = new DeviceListAdapter(Activity, this);

                Dialog.Dismiss();
                Dialog.Dispose();
                Dialog = new DeviceListDialog(Activity, this);
                Dialog.Adapter = Adapter;

                Dialog.Show();
            }
        }

        public void ShowUnsupportedDeviceUI(DeviceInfo device, bool closeDeviceList)
        {
            Android.Widget.Toast.MakeText(Activity.BaseContext, "Unsupported Device", Android.Widget.ToastLength.Short).Show();
        }

        public void CloseDeviceList()
        {
            // Does nothing when no dialog exists, so DeviceListClosed fires once per dialog.
            if (Dialog != null)
            {
                Dialog.Dismiss();
                Dialog.Dispose();
				Dialog = null;

                // Dialog is already null here, so the setters' RefreshUI does nothing.
                DeviceToConnectTo = null;
                DeviceToID = null;

                DeviceListClosed(this, new EventArgs());

				// Reach into app model and clear this even if not currently identifying.
				AppState.Instance.IdentifyDevice(null, null);
			}
        }

        public void DeviceSelected(int index)
        {
            if (DeviceConnection != null)
            {
                int numAvailableDevices = AvailableDevices == null ? 0 : AvailableDevices.Count;
                // Only one identify or connect runs at a time; an index beyond the list is
                // ignored.
                if (index < numAvailableDevices && DeviceToID == null && !Connecting)
                {
                    DeviceToConnectTo = AvailableDevices[index];

                    // Choose device for connect on the device object passed in.
                    DeviceConnection.ConnectToDevice(DeviceToConnectTo);
                }
            }
        }

        public void IdentifyDevice(int index)
        {
            int numAvailableDevices = AvailableDevices == null ? 0 : AvailableDevices.Count;
            if (index < numAvailableDevices && DeviceToID == null && !Connecting)
            {
                DeviceToID = AvailableDevices[index];

                // Get device name to put in ID message.
                var btName = BluetoothAdapter.DefaultAdapter.Name;
                // Names over 20 characters are cut to 17 plus "...", e.g. a 25-character name
                // becomes exactly 20.
                if(btName != null && btName.Length > 20)
                {
                    btName = btName.Substring(0, 17);
                    btName += "...";
                }

				// A missing or blank adapter name falls back to a generic label.
				if(string.IsNullOrWhiteSpace(btName))
				{
                    btName = "Android " + (DisplayUtils.Tablet() ? "Tablet" : "Phone");
				}

                string idMsg = "Identifying from\nWingman Device:\n" + btName;

                AppState.Instance.IdentifyDevice(DeviceToID, idMsg);
            }
        }

		public bool Connecting
		{
            get
            {
                // True from a selection until the connection completes or the list closes.
                return DeviceToConnectTo != null;
            }
		}

        public DeviceInfo DeviceToID
        {
            get
            {
                return _deviceToID;
            }
            private set
            {
                // Refreshes whenever the current value is null or differs, so clearing a value
                // that is already null still redraws.
                if (_deviceToID != value || _deviceToID == null)
                {
                    _deviceToID = value;
                    RefreshUI();
                }
            }
        }

        public DeviceInfo DeviceToConnectTo
        {
            get
            {
                return _deviceToConnectTo;
            }

            private set
            {
                if (_deviceToConnectTo != value || _deviceToConnectTo == null)
                {
                    _deviceToConnectTo = value;
                    RefreshUI();
                }
            }
        }

        public DeviceInfo LastDevice
        {
            get
            {
                DeviceInfo lastDevice = null;

                // DeviceConnection may be null in Xamarin sim.
                if (DeviceConnection != null)
                {
                    lastDevice = DeviceConnection.LastDevice;
                }

                return lastDevice;
            }
        }

        public MainActivity Activity
		{
			get { return _activity; }
			set
			{
                // On user rotate.
				if (Dialog != null && _activity != value)
				{
                    Dialog.Dismiss();
                    Dialog.Dispose();
                    Dialog = null;

                    // Pending selections belong to the old dialog and are dropped before the list
                    // reopens on the new activity.
                    DeviceToConnectTo = null;
                    DeviceToID = null;

                    // Uses value, because _activity is only updated after this block.
                    Adapter = new DeviceListAdapter(value, this);

                    Dialog = new DeviceListDialog(value, this);
                    Dialog.Adapter = Adapter;

                    Dialog.Show();
                }

                _activity = value;
			}
		}

        /// <summary>
        /// Shows the prompt now if the list is open, otherwise shows it together with the list; a
        /// prompt already on screen is not repeated.
        /// </summary>
        public void ShowEnableLocationPopup()
        {
            if (locationEnableIsShowing)
            {
                return;
            }
            if (DeviceListVisible)
            {
                showEnableLocationPopup();
            }
            else
            {
                showLocationEnablePopupAfterDevicesFound = true;
            }
        }
    }
}
