/*
 * Shows app and device details that AboutViewInfo builds from the package version and the
 * connection view model. The view model is attached in OnResume and detached in OnPause through
 * the ConnectionViewModel setter, which moves the device-info and connection-status handlers along
 * with it, so events reach the fragment while it is resumed. Every such event, and every resume,
 * rebuilds both texts through UpdateInfo.
 */
using System;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using WingmanX.Models;
using WingmanX.ViewModels;

namespace WingmanX.Droid
{
	/// <summary>
	/// The about tab: app version and build, the connected device's firmware, and where to find more.
	/// </summary>
	public class AboutFragment : Android.Support.V4.App.Fragment
	{
		private TextView appInfoText;
		private TextView externalResourcesText;

		private AboutViewInfo aboutViewInfo;
		private IConnectionViewModel connectionViewModel;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.about_fragment, container, false);

			appInfoText = view.FindViewById<TextView>(Resource.Id.about_app_info);
			externalResourcesText = view.FindViewById<TextView>(Resource.Id.about_external_resources);

			PackageInfo packageInfo = Context.PackageManager.GetPackageInfo(Context.PackageName, 0);
			// The version code becomes the build string; aboutViewInfo must exist before
			// OnResume's UpdateInfo reads it.
			aboutViewInfo = new AboutViewInfo(packageInfo.VersionName, packageInfo.VersionCode.ToString());

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();

			ConnectionViewModel = AppState.Instance.ConnectionViewModel;
			UpdateInfo();
		}

		public override void OnPause()
		{
			base.OnPause();

			ConnectionViewModel = null;
		}

		private void OnDeviceInfoChanged(object sender, DeviceInfoChangedEventArgs e)
		{
			UpdateInfo();
		}

		private void OnConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e)
		{
			UpdateInfo();
		}

		private void UpdateInfo()
		{
			// Guards against a call before OnCreateView made the views or after OnPause cleared
			// the view model.
			if (appInfoText == null || connectionViewModel == null)
			{
				return;
			}

			bool connected = connectionViewModel.ConnectionStatus == ConnectionStatus.Connected;
			// Device info is passed while connected and null otherwise, so a lost connection
			// clears the device part.
			aboutViewInfo.UpdateDeviceInfo(connected ? connectionViewModel.DeviceInfo : null);

			appInfoText.Text = aboutViewInfo.AppInfo;
			externalResourcesText.Text = aboutViewInfo.ExternalResources;
		}

		public IConnectionViewModel ConnectionViewModel
		{
			get { return connectionViewModel; }
			set
			{
				// Unsubscribing from the old view model first keeps a reassignment from leaving
				// two sets of handlers.
				if (connectionViewModel != null)
				{
					connectionViewModel.DeviceInfoChanged -= OnDeviceInfoChanged;
					connectionViewModel.ConnectionStatusChanged -= OnConnectionStatusChanged;
				}

				connectionViewModel = value;

				if (connectionViewModel != null)
				{
					connectionViewModel.DeviceInfoChanged += OnDeviceInfoChanged;
					connectionViewModel.ConnectionStatusChanged += OnConnectionStatusChanged;
				}
			}
		}
	}
}
