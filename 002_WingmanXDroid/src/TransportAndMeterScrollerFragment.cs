using System;
using Android.OS;
using Android.Support.V4.View;
using Android.Views;

using WingmanX.Models;
using WingmanX.Droid.Meters;

namespace WingmanX.Droid
{
	/// <summary>
	/// The first tab: hosts the transport page (TransportFragment, which carries the meters block) as a child fragment.
	/// On a phone a swipe to the side shows the meters page, a MetersBlock in horizontal configuration, where tracks
	/// are armed and named. Only the page in view draws, and only while this tab is resumed.
	/// </summary>
	public class TransportAndMeterScrollerFragment : Android.Support.V4.App.Fragment
	{
		private const string transportFragTag = "transportFragment";

		private TransportFragment transportFragment;
		private ViewPager pager;            // phones only
		private MetersBlock metersBlock;    // the meters page
		private bool resumed;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.transport_meter_scroller_fragment, container, false);

			pager = view.FindViewById<ViewPager>(Resource.Id.transport_meter_pager);
			// Only the phone layout has the pager. On tablets metersBlock stays null and only the
			// transport page exists.
			if (pager != null)
			{
				metersBlock = view.FindViewById<MetersBlock>(Resource.Id.meters_page);
				metersBlock.SetToHorizontalConfiguration();
				// OnDestroyView removes these subscriptions in matching pairs.
				AppState.Instance.MeterViewModel.MetersChanged += metersBlock.OnUpdateMeters;
				AppState.Instance.MeterViewModel.MetersLayoutChanged += metersBlock.OnUpdateMeterLayout;
				metersBlock.MetersViewModel = AppState.Instance.MeterViewModel;
				metersBlock.UserSettingsViewModel = AppState.Instance.UserSettingsViewModel;
				metersBlock.TakeListViewModel = AppState.Instance.TakeListViewModel;
				metersBlock.ConnectionViewModel = AppState.Instance.ConnectionViewModel;
				metersBlock.TransportViewModel = AppState.Instance.TransportViewModel;
				// Applies a layout once now instead of waiting for the first MetersLayoutChanged
				// event.
				metersBlock.OnUpdateMeterLayout(this, new WingmanX.Models.Meters.MeterLayoutChangedEventArgs(true));

				// The adapter creates no pages. It hands back the pager's own children.
				pager.Adapter = new PageAdapter(pager);
				pager.PageSelected += (sender, e) => EnableShownPage();
			}

			// Reuses a restored transport fragment instead of adding a second one.
			transportFragment = ChildFragmentManager.FindFragmentByTag(transportFragTag) as TransportFragment;

			if (transportFragment == null)
			{
				transportFragment = new TransportFragment();
				var transaction = ChildFragmentManager.BeginTransaction();
				transaction.Add(Resource.Id.transport_page_container, transportFragment, transportFragTag);
				transaction.Commit();
				ChildFragmentManager.ExecutePendingTransactions();
			}

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();

			resumed = true;
			EnableShownPage();
			WingmanX.Models.AppState.Instance.MeterViewModel.isMetersVisible = true;
		}

		public override void OnPause()
		{
			base.OnPause();

			resumed = false;
			// With resumed false, no page draws.
			EnableShownPage();
			WingmanX.Models.AppState.Instance.MeterViewModel.isMetersVisible = false;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			transportFragment = null;

			if (metersBlock != null)
			{
				AppState.Instance.MeterViewModel.MetersChanged -= metersBlock.OnUpdateMeters;
				AppState.Instance.MeterViewModel.MetersLayoutChanged -= metersBlock.OnUpdateMeterLayout;
				metersBlock.MetersViewModel = null;
				metersBlock.UserSettingsViewModel = null;
				metersBlock.TakeListViewModel = null;
				metersBlock.ConnectionViewModel = null;
				metersBlock.TransportViewModel = null;
				metersBlock = null;
			}
			pager = null;
		}

		/// <summary>
		/// Brings the transport page to the front.
		/// </summary>
		public void ShowTransportPage()
		{
			if (pager != null)
			{
				pager.CurrentItem = 0;
			}
		}

		/// <summary>
		/// The page in view draws while the tab is resumed; the other page does not.
		/// </summary>
		private void EnableShownPage()
		{
			// The array order must match the pager's child order: 0 is the transport page, 1 is
			// the meters page. Without a pager, page 0 counts as shown.
			IDrawingDisableable[] pages = { transportFragment, metersBlock };
			int shown = pager != null ? pager.CurrentItem : 0;

			for (int i = 0; i < pages.Length; i++)
			{
				if (pages[i] != null)
				{
					// For example, resumed on page 1: transport disabled and meters drawing.
					// Paused: both disabled.
					pages[i].DisablePage = !resumed || i != shown;
				}
			}
		}

		/// <summary>
		/// The pages are the pager's own children: the transport page's container and the meters page.
		/// </summary>
		private class PageAdapter : PagerAdapter
		{
			private readonly ViewGroup pager;

			public PageAdapter(ViewGroup pager)
			{
				this.pager = pager;
			}

			/// <summary>
			/// The page count follows the children declared in the layout.
			/// </summary>
			public override int Count => pager.ChildCount;

			public override bool IsViewFromObject(View view, Java.Lang.Object @object) => view == @object;

			/// <summary>
			/// Returns the existing child without adding it to the container.
			/// </summary>
			public override Java.Lang.Object InstantiateItem(ViewGroup container, int position) => container.GetChildAt(position);
		}
	}
}
