using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Bluetooth;
using Android.Support.V7.App;
using Android.Support.V4.App;

using BottomNavigationBar;
using BottomNavigationBar.Listeners;

using WingmanX;
using WingmanX.ViewModels;
using WingmanX.Models;
using WingmanX.Models.CLink;
using WingmanX.Droid.Utilities;

namespace WingmanX.Droid
{
	/// <summary>
	/// The main activity.
	/// </summary>
	[Activity(Theme = "@style/WingmanTheme",
		Label = "Wingman",
		ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]

	/// <summary>
	/// Main activity.
	/// </summary>
	public class MainActivity : AppCompatActivity, IUIActionInvoker, INativeApp, IOnMenuTabClickListener
	{
		public bool LogLifecycle = true;

		/// <summary>
		/// Ensures only once Popup displayed for app in file transfer mode.
		/// </summary>
		private bool FileTransferModePopupShowing;


		/// <summary>
		/// The connection view model.
		/// </summary>
		private IConnectionViewModel connectionViewModel;

		/// <summary>
		/// The user settings view model.
		/// </summary>
		private IUserSettingsViewModel userSettingsViewModel;

		private int currentlySelectedMenuID; // currently displayed Fragment

		private AppState AppState;

		private BottomBar _bottomBar;

		/// <summary>
		/// Raises the create event.
		/// </summary>
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		protected override void OnCreate ( Bundle savedInstanceState )
		{
			base.OnCreate ( savedInstanceState );

			// Name the UI thread so we can assert that it is indeed the thread 
			// that's executing.
			if ( System.Threading.Thread.CurrentThread.Name == null )
			{
				// The name is only set when the thread has none, so a recreated activity keeps the
				// existing name.
				System.Threading.Thread.CurrentThread.Name = "UI Thread";
			}

			// Lock orientation for Phone and allow both orientations for Tablet
			if ( !DisplayUtils.Tablet() )
			{
				this.RequestedOrientation = ScreenOrientation.Portrait;
			}

            //keep screen on, always
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);

            // Create your application here
            SetContentView ( Resource.Layout.MainLayout );

			// Attach receives the saved state, so the bottom bar can restore its tab (saved in
			// OnSaveInstanceState).
			_bottomBar = BottomBar.Attach(this, savedInstanceState);
			_bottomBar.SetTextAppearance(Resource.Style.Bottom_Tabs_Text);
			_bottomBar.NoTabletGoodness();
			_bottomBar.UseDarkTheme();
			_bottomBar.UseFixedMode();
			_bottomBar.SetShiftingIconColor(Android.Graphics.Color.Gray);
			_bottomBar.SetActiveTabColor(new Android.Graphics.Color(77, 148, 255));
			_bottomBar.SetOnMenuTabClickListener ( this );
			_bottomBar.SetItems ( Resource.Menu.bottombar_menu_items);

			// Every create starts on the meter mixer fragment, whatever tab the bar restored.
			SetCurrentFragment(Resource.Id.menu_meter_mixer);

			// AppState must be set before OnResume, OnPause and the UserSettingsViewModel setter,
			// all of which read it.
			AppState = DroidApp.Instance.GetAppState(this);

		}

		/// <summary>
		/// Called when when activity is restored after configuration change event (e.g. screen rotation)
		/// </summary>
		/// <param name="newConfig">New config.</param>
		public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);

			View rootView = FindViewById(Resource.Id.content_frame);

			// Orientation and screen size changes come here instead of recreating the activity.
			// The current fragment is rebuilt after the next layout pass so it sees the new
			// dimensions. The listener detaches itself after that one call.
			rootView.ViewTreeObserver.AddOnGlobalLayoutListener(new LayoutListener(() =>
			{
				SetCurrentFragment(currentlySelectedMenuID);

			}, rootView.ViewTreeObserver));

		}


		/// <summary>
		/// Raises the resume event.
		/// </summary>
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		protected override void OnResume ()
		{
			base.OnResume();

			// ask for required permissions
			DroidApp.Instance.AskUserForPermissions();

			// open connection if close had suspended a connection or the status bar link had requested one
			if (DroidApp.Instance.forceShowDeviceListOnActivate)
			{
				// A forced device list opens the connection without auto-connect and then shows
				// the list.
				DroidApp.Instance.forceShowDeviceListOnActivate = false;
				AppState.Instance.OpenConnection(false);
				AppState.Instance.DeviceListViewModel.ShowDeviceList();
			}
			else if (DroidApp.Instance.openConnectionOnActivate)
			{
				AppState.OpenConnection (DroidApp.Instance.autoConnectOnResume);
			}
			// The flag is cleared on every resume, so a reopen requested in OnPause applies once.
			DroidApp.Instance.openConnectionOnActivate = false;

			// Assigning these properties subscribes to their events. OnPause assigns null, so the
			// handlers only fire while the activity is resumed.
			this.ConnectionViewModel  = AppState.ConnectionViewModel;
			this.UserSettingsViewModel = AppState.UserSettingsViewModel;


		}

		/// <summary>
		/// Raises the pause event.
		/// </summary>
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		protected override void OnPause ()
		{
			base.OnPause ();

			ConnectionStatus connectionStatus = AppState.ConnectionViewModel.ConnectionStatus;

			// Remembers the auto-connect state and whether any device was in use, so OnResume can
			// reopen the same kind of connection.
			DroidApp.Instance.autoConnectOnResume     = AppState.AutoConnect;				// store auto connect state for onActivate
			DroidApp.Instance.openConnectionOnActivate = connectionStatus != ConnectionStatus.NoDevice;

			// close connection or stop searching
			if ( connectionStatus == ConnectionStatus.Scanning  )
			{
				AppState.StopScanning ();
			}
			else if ( connectionStatus != ConnectionStatus.NoDevice )
			{
				AppState.CloseConnection ();
			}

			// make sure we unsubscribe from view model events
			this.ConnectionViewModel = null;
			this.UserSettingsViewModel = null;
		}


		protected override void OnStop()
		{
			base.OnStop();
		}




		/// <summary>
		/// Raises the save instance state event.
		/// </summary>
		/// <remarks>Saves the state of the selected tab.</remarks>
		/// <param name="outState">Out state.</param>
		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);

			_bottomBar.OnSaveInstanceState(outState);
		}


		public override void OnBackPressed()
		{
			// Back first pops the child back stack of the first visible fragment that has entries.
			// Default back handling runs only when none do.
			foreach (Android.Support.V4.App.Fragment frag in SupportFragmentManager.Fragments)
			{
				if (frag != null && frag.IsVisible)
				{
					if (frag.ChildFragmentManager.BackStackEntryCount > 0)
					{
						frag.ChildFragmentManager.PopBackStack();
						return;
					}
				}
			}

			base.OnBackPressed();
		}




		//================================================================================
		//
		// IUIActionInvoker interface methods
		//
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------

		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		public void Invoke(Action action)
		{
			// Actions may come from any thread. RunOnUiThread posts them to the UI thread, or runs
			// them at once when already on it.
			RunOnUiThread ( action );
		}

		#region IOnMenuTabClickListener implementation

		/// <summary>
		/// Raises the menu tab selected event.
		/// </summary>
		/// <param name="menuItemId">Menu item identifier.</param>
		public void OnMenuTabSelected(int menuItemId)
		{
			SetCurrentFragment(menuItemId);
		}

		/// <summary>
		/// Raises the menu tab re selected event.
		/// </summary>
		/// <param name="menuItemId">Menu item identifier.</param>
		public void OnMenuTabReSelected(int menuItemId)
		{
		}

		#endregion


		/// <summary>
		/// Handles the connected/disconnected events from the connection state manager.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		private void OnConnectionStateChanged (object sender, EventArgs e)
		{
			// jump to the transport page
			ShowTransportPage ();

			// hide the sound report tab based on the new connection status
			ShowSoundReportsTab ();

			// hide the take list tab based on the new connection status
			ShowTakeListTab ();

            // forget track in take log if we disconnect/detach
            DroidApp.Instance.SelectedTakelistTakeHandle = 0;
		}



		//--------------------------------------------------------------------------------
		// Sound report tab is hidden when a mix pre is attached in music mode or connected to a
		// device not supporting sound reports.
		//--------------------------------------------------------------------------------
		private void ShowSoundReportsTab()
		{
			// The full tab set is used whenever the device is not a connected MixPre. A connected
			// MixPre keeps the sound report tab only if it supports reports and music mode is off.
			if ( ConnectionViewModel != null && !(ConnectionViewModel.ConnectionStatus == ConnectionStatus.Connected && ConnectionViewModel.DeviceInfo?.IsMixPre() == true) )
			{
				_bottomBar.SetItems ( Resource.Menu.bottombar_menu_items );
			}
			else if ( ConnectionViewModel.DeviceInfo != null )
			{
				if ( ConnectionViewModel.DeviceInfo.IsSoundReportSupported() && !UserSettingsViewModel.IsInMusicMode )
				{
					_bottomBar.SetItems ( Resource.Menu.bottombar_menu_items );
				}
				else if ( ConnectionViewModel.DeviceInfo.IsMixPre() )
				{
					// If neither condition holds, the current items stay as they are.
					_bottomBar.SetItems(Resource.Menu.bottombar_menu_items_minus_report);
				}
			}
		}

        //--------------------------------------------------------------------------------
        // Take list tab is shown when there is a connection or attached mix pre and not in MusicMode
        //--------------------------------------------------------------------------------
        private void ShowTakeListTab()
		{
			bool visible = true;

            // The take list is hidden only for a connected MixPre in music mode.
            if (ConnectionViewModel.ConnectionStatus == ConnectionStatus.Connected && ConnectionViewModel.DeviceInfo?.IsMixPre() == true)
            {
                visible = !UserSettingsViewModel.IsInMusicMode;
            }

            // FindViewById returns null when the current menu has no take list item, so nothing
            // changes then.
            View element = _bottomBar.FindViewById(Resource.Id.menu_take_list);

            if (element != null)
            {
                if (visible)
                {
                    element.Visibility = ViewStates.Visible;
                }
                else
                {
                    // Invisible keeps the tab's slot, so the other tabs do not shift position.
                    element.Visibility = ViewStates.Invisible;
                }
            }
        }

        //--------------------------------------------------------------------------------
        //--------------------------------------------------------------------------------
        private void OnFeatureModeChanged(object sender, EventArgs e)
		{
			// The flag stops repeated mode events from stacking dialogs. The dialog cannot be
			// cancelled, so only OK clears the flag.
			if ( UserSettingsViewModel.DeviceMode == DeviceMode.FileTransfer && !FileTransferModePopupShowing ) 
			{
				Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
				builder.SetMessage("File Transfer Mode\n\nWingman cannot connect to a device in File Transfer Mode.");
				builder.SetCancelable(false);
				builder.SetPositiveButton("OK", (s, ev) => 
				{ 
					FileTransferModePopupShowing = false;
				});

				var alert = builder.Create();
				// The flag is set before Show, so an event raised while showing does not open a
				// second dialog.
				FileTransferModePopupShowing = true;
				alert.Show();
			}


				// Music mode always returns to the transport page.
				if ( UserSettingsViewModel.IsInMusicMode )
				{
					ShowTransportPage ();
				}

			ShowSoundReportsTab ();
			ShowTakeListTab ();
		}
        //--------------------------------------------------------------------------------
        // INativeApp: the bottom bar tabs are enabled or disabled together.
        //--------------------------------------------------------------------------------
        public void EnableAppNavigation(bool enable)
        {
            // Tabs missing from the current menu are skipped.
            int[] menuIDs = { Resource.Id.menu_meter_mixer, Resource.Id.menu_take_list, Resource.Id.menu_sound_reports, Resource.Id.menu_about };

            foreach (int menuID in menuIDs)
            {
                View element = _bottomBar.FindViewById(menuID);

                if (element != null)
                {
                    element.Enabled = enable;
                }
            }
        }

        //--------------------------------------------------------------------------------
        //--------------------------------------------------------------------------------
        public void ShowTransportPage()
        {
            // From another tab, this only selects the tab at position 0 and returns. Showing the
            // transport page within the meter mixer happens only when that tab is already current.
            if ( currentlySelectedMenuID!= Resource.Id.menu_meter_mixer )
			{
				_bottomBar.SelectTabAtPosition(0, false);
				return;
			}

			if ( ConnectionViewModel != null )
			{
				if (ConnectionViewModel.ConnectionStatus == ConnectionStatus.NoDevice || ConnectionStatus.Scanning == ConnectionViewModel.ConnectionStatus)
				{
					// The tag is the menu ID as a string, matching the tag given in
					// SetCurrentFragment.
					TransportAndMeterScrollerFragment fragment = SupportFragmentManager.FindFragmentByTag(Resource.Id.menu_meter_mixer.ToString()) as TransportAndMeterScrollerFragment;
					fragment?.ShowTransportPage();
				}
      }
    }

		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		private void SetCurrentFragment(int menuID)
		{
			Android.Support.V4.App.Fragment fragment = null;
			// An unknown ID shows the meter mixer, but that ID still becomes the fragment tag and
			// currentlySelectedMenuID.
			switch (menuID)
			{
				case Resource.Id.menu_meter_mixer:
					fragment = new TransportAndMeterScrollerFragment();
					break;
                case Resource.Id.menu_take_list:
                    fragment = new TakeListContainerFragment();
                    break;
                case Resource.Id.menu_sound_reports:
                    fragment = new SoundReportsFragment();
                    break;
                case Resource.Id.menu_about:
                    fragment = new AboutFragment();
                    break;
				default:
					fragment = new TransportAndMeterScrollerFragment();
					break;
                
            }

            // A new fragment always replaces the old one, even for the same ID. Commit is
            // asynchronous, so a lookup by tag may not find the fragment straight away.
            this.SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.content_frame, fragment, menuID.ToString())
                .Commit();
			
			currentlySelectedMenuID = menuID;
		}



		//================================================================================
		//
		// Properties
		//
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------

			// observe
		public IConnectionViewModel ConnectionViewModel
		{
			set 
			{
				// The old model is unsubscribed before the new one is subscribed. Re-assigning the
				// same instance therefore never double-subscribes, and null only unsubscribes.
				if ( connectionViewModel != null )
				{
					connectionViewModel.ConnectionStatusChanged -= OnConnectionStateChanged;
				}

				connectionViewModel = value;

				if ( connectionViewModel != null )
				{
					connectionViewModel.ConnectionStatusChanged += OnConnectionStateChanged;
				}
			}

			get { return connectionViewModel; }
		}

		// observe
		public IUserSettingsViewModel UserSettingsViewModel
		{
			set 
			{
				if ( userSettingsViewModel != null )
				{
					// The subscription is made on AppState.UserSettingsViewModel, not on the
					// assigned value, so the two are expected to be the same instance.
					AppState.UserSettingsViewModel.FeatureModeChanged -= OnFeatureModeChanged;
				}

				userSettingsViewModel = value;

				if ( userSettingsViewModel != null )
				{
					AppState.UserSettingsViewModel.FeatureModeChanged += OnFeatureModeChanged;
				}
			}

			get { return userSettingsViewModel; }
		}


	}
}
