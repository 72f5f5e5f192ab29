using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Locations;
using Android.Runtime;

using BluetoothLE.Core;

using WingmanX.Models;
using WingmanX.Droid.DeviceList;
using WingmanX.Droid.RemotePassword;

namespace WingmanX.Droid
{
	/// <summary>
	/// The application: creates the app state once and keeps what must outlive an activity.
	/// </summary>
	[Application]
	public class DroidApp : Application
	{
		/// <summary>
		/// Set in OnCreate; it is null until the application has been created.
		/// </summary>
		public static DroidApp Instance { get; private set; }

		// Theme colours
		public static Color darkPrimary = new Color(0x21, 0x21, 0x21);
		public static Color lightPrimary = new Color(0x42, 0x42, 0x42);
		public static Color dimLight = new Color(0x75, 0x75, 0x75);

		/// <summary>
		/// Open the connection and show the device list on the next resume (after the location settings were opened).
		/// </summary>
		public bool forceShowDeviceListOnActivate;

		/// <summary>
		/// Open the connection on the next resume: at start, and when a pause closed the connection or stopped the scan.
		/// </summary>
		public bool openConnectionOnActivate = true;

		/// <summary>
		/// Auto connect when the connection is opened on resume.
		/// </summary>
		public bool autoConnectOnResume = true;

		/// <summary>
		/// The take selected in the take list (0 = none).
		/// </summary>
		public uint SelectedTakelistTakeHandle;

		private DeviceListViewModel deviceListViewModel;
		private RemotePasswordViewModel remotePasswordViewModel;

		/// <summary>
		/// Xamarin.Android needs this constructor to create the application from Java.
		/// </summary>
		public DroidApp(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public override void OnCreate()
		{
			base.OnCreate();

			Instance = this;
		}

		/// <summary>
		/// Creates the app state on the first call; later calls hand the view models the new activity.
		/// </summary>
		public AppState GetAppState(MainActivity activity)
		{
			// The app state outlives activities, so a later activity, e.g. after a rotation, only
			// rebinds the existing view models instead of creating new ones.
			if (AppState.Instance == null)
			{
				deviceListViewModel = new DeviceListViewModel(activity);
				remotePasswordViewModel = new RemotePasswordViewModel(activity, deviceListViewModel);

				IAdapter adapter = new BluetoothLE.Droid.Adapter();

				AppState.Create(activity, adapter, deviceListViewModel, activity, remotePasswordViewModel);
				// Runs only once, after the state has been created.
				AppState.Instance.InitConnection();
			}
			else
			{
				// Activity is set before the redraw so that the rebuilt dialogs attach to the new
				// activity.
				deviceListViewModel.Activity = activity;
				remotePasswordViewModel.Activity = activity;
				deviceListViewModel.RedrawUIOnRotate();
				remotePasswordViewModel.RedrawOnRotate();
			}

			return AppState.Instance;
		}

		/// <summary>
		/// Scanning for Bluetooth LE devices needs the location services: offer to turn them on when they are off.
		/// The device list view model keeps the user's "Don't ask again".
		/// </summary>
		public void AskUserForPermissions()
		{
			// There is nothing to prompt with before GetAppState has created the view model.
			if (deviceListViewModel == null)
			{
				return;
			}

			LocationManager locationManager = (LocationManager)GetSystemService(LocationService);
			// Either GPS or network location counts as enabled.
			bool locationEnabled = locationManager.IsProviderEnabled(LocationManager.GpsProvider)
				|| locationManager.IsProviderEnabled(LocationManager.NetworkProvider);

			if (!locationEnabled)
			{
				deviceListViewModel.ShowEnableLocationPopup();
			}
		}
	}
}
