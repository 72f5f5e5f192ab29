/*
 * Hosts a take list child fragment inside one container and, on tablets, a take entry child
 * fragment beside it, both wired to the shared view models from AppState. OnCreateView reuses
 * child fragments found by tag or adds new ones, then gives the list fragment the updateTakeTable
 * callback. When the list reports a take handle, the callback stores it in urgentFlags and raises
 * a private event that the user settings view model subscribes to. On phones the callback may also
 * swap the entry fragment into the container and push a back-stack entry.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using WingmanX.Droid.TakeList;
using WingmanX.Droid.Utilities;
using WingmanX.Models.DeviceParameters;
using WingmanX.ViewModels;
using Android.Views.InputMethods;
using Android.Support.V7.App;
using WingmanX.Models;

namespace WingmanX.Droid
{
	public class TakeListContainerFragment : Android.Support.V4.App.Fragment
	{
		#region Private members

		private ITransportViewModel transportViewModel;

		private IConnectionViewModel connectionViewModel;
		private ITakeListViewModel takeListViewModel;

		public ITakeListViewModel TakeListViewModel
		{
			get { return takeListViewModel; }
			set
			{
				if (takeListViewModel != null)
				{
				}
				takeListViewModel = value;
				if (takeListViewModel != null)
				{
				}
			}
		}

		private IUserSettingsViewModel userSettingsViewModel;

		/// <summary>
		/// Seeded with defaults in the constructor and given each reported take handle; its current
		/// value is what updateUrgentFlags sends out.
		/// </summary>
		private WingmanX.Models.DeviceParameters.UrgentFlagsStruct urgentFlags;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="TakeListContainerFragment"/> class.
		/// </summary>
		public TakeListContainerFragment()
		{
			// fill in some default values for default urgentFlags
			urgentFlags.pFlags.flags1 = (byte)ParameterFlags1.TransportMode;
			urgentFlags.pFlags.flags2 = 0x00000000;
			urgentFlags.pFlags.flags3 = (byte)ParameterFlags3.FeatureEnableMode;
			urgentFlags.takeHandle = 0x00000000;
			urgentFlags.takeUpdateMode = 4;
			urgentFlags.currTakeChanges = 0;
			urgentFlags.nextTakeChanges = 0;
		}

		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			var mainView = inflater.Inflate(Resource.Layout.take_list_container_fragment, container, false);

			if (mainView == null)
				return mainView;

			// Children are looked up by tag first so that fragments the child manager restored
			// after recreation are reused rather than added a second time.
			takeListFragment = (WingmanX.Droid.TakeList.TakeListFragment)ChildFragmentManager.FindFragmentByTag(takeListFragTag);
			takeEntryFragment = (WingmanX.Droid.TakeList.TakeEntryFragment)ChildFragmentManager.FindFragmentByTag(takeEntryFragTag);

			if (takeListFragment == null)
			{
				takeListFragment = new TakeListFragment();
				var transaction = ChildFragmentManager.BeginTransaction();
				transaction.Add(Resource.Id.takelist_container_fragment, takeListFragment, takeListFragTag);
				transaction.Commit();
				// Running the pending add at once attaches the child before the callback wiring
				// below uses it.
				ChildFragmentManager.ExecutePendingTransactions();
			}

			// Phones get no entry fragment here; updateTakeTable supplies one when a take should
			// be shown.
			if (takeEntryFragment == null && DisplayUtils.Tablet())
			{
				takeEntryFragment = new TakeEntryFragment();
				var transaction = ChildFragmentManager.BeginTransaction();
				transaction.Add(Resource.Id.takelist_container_fragment, takeEntryFragment, takeEntryFragTag);
				transaction.Commit();
				ChildFragmentManager.ExecutePendingTransactions();
			}

			TakeListViewModel = AppState.Instance.TakeListViewModel;
			TransportViewModel = AppState.Instance.TransportViewModel;
			ConnectionViewModel = AppState.Instance.ConnectionViewModel;
			// Setting this subscribes the view model to updateUrgentFlags, so it must happen
			// before the raise below for the default flags to reach it.
			UserSettingsViewModel = AppState.Instance.UserSettingsViewModel;

			takeListFragment.UpdateTakeTable = updateTakeTable;

			// Raises the event once with the constructor defaults so the subscriber starts from a
			// known state.
			updateUrgentFlags(this, urgentFlags);
			return mainView;
		}

		#region Lifecycle

		/// <summary>
		/// The empty initial handler lets the event be raised with no subscriber without a null
		/// check.
		/// </summary>
		private event EventHandler<UrgentFlagsStruct> updateUrgentFlags = (sender, e) => { };
	  
		public override void OnDestroyView()
		{
			base.OnDestroyView();
			// Assigning null through the setters disposes the previous child fragment wrappers.
			takeListFragment = null;
			takeEntryFragment = null;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
		}

		#endregion

		#region Private Methods
		// Updating on phones and tablets
		void updateTakeTable(UInt32 handle, bool showOnPhone)
		{
			// The flags are published before the phone check, so subscribers hear of every handle.
			// For example, on a phone with showOnPhone false the handle is stored and raised, then
			// the method returns without showing anything.
			urgentFlags.takeHandle = handle;
			updateUrgentFlags(this, urgentFlags);

			if (!DisplayUtils.Tablet() && !showOnPhone)
				return;

			if (takeEntryFragment != null && takeEntryFragment.IsVisible)
			{
			}
			else if (!DisplayUtils.Tablet())
			{
				// On a phone, a tagged entry fragment is reused or a new one made for this handle.
				// It replaces the list in the container, and the back-stack entry lets Back return
				// to the list.
				takeEntryFragment = (TakeEntryFragment)ChildFragmentManager.FindFragmentByTag(takeEntryFragTag);
				if (takeEntryFragment == null)
				{
					takeEntryFragment = new TakeEntryFragment(handle);
				}

				var transaction = ChildFragmentManager.BeginTransaction();
				transaction.Replace(Resource.Id.takelist_container_fragment, takeEntryFragment, takeEntryFragTag);
				transaction.AddToBackStack(null);
				transaction.Commit();
				ChildFragmentManager.ExecutePendingTransactions();
			}

			takeEntryFragment.updateTakeTable(handle);
		}

		#endregion

		public IConnectionViewModel ConnectionViewModel
		{
			get
			{
				return connectionViewModel;
			}

			set
			{
				connectionViewModel = value;
			}
		}

		public ITransportViewModel TransportViewModel
		{
			get
			{
				return transportViewModel;
			}

			set
			{
				transportViewModel = value;
			}
		}

		public IUserSettingsViewModel UserSettingsViewModel
		{
			get
			{
				return userSettingsViewModel;
			}

			set
			{
				// The old view model is unsubscribed before the swap so that replacing it never
				// leaves two handlers attached.
				if (userSettingsViewModel != null)
				{
					updateUrgentFlags -= userSettingsViewModel.OnUpdateUrgentFlags;
				}
				userSettingsViewModel = value;
				if (userSettingsViewModel != null)
				{
					updateUrgentFlags += userSettingsViewModel.OnUpdateUrgentFlags;
				}
			}
		}

		private TakeListFragment takeListFragment
		{
			get { return _takelistfragment; }
			set
			{
				// Unlike takeEntryFragment, this disposes the old wrapper even when the same
				// instance is assigned again.
				if (_takelistfragment != null)
					_takelistfragment.Dispose();                               
				_takelistfragment = value;                
			}
		}

		private TakeEntryFragment takeEntryFragment
		{
			get { return _takeentryfragment; }
			set
			{
				// The identity check stops reassigning the same instance, as after
				// FindFragmentByTag in updateTakeTable, from disposing the fragment still in use.
				if (_takeentryfragment != null && _takeentryfragment != value)
					_takeentryfragment.Dispose();
				_takeentryfragment = value;
			}
		}

		/// <summary>
		/// These tags identify the two children in ChildFragmentManager across recreation.
		/// </summary>
		private String takeListFragTag = "takeListFragmentTagBro";
		private String takeEntryFragTag = "stopBeingSuchAFragmentBro";
		private TakeListFragment _takelistfragment;
		private TakeEntryFragment _takeentryfragment;

	}
}
