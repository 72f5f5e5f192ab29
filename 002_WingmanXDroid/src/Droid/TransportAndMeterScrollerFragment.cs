using System;
using Android.OS;
using Android.Views;

namespace WingmanX.Droid
{
	/// <summary>
	/// The first tab: hosts the transport page (TransportFragment, which carries the meters block) as a child fragment,
	/// and lets it draw only while this tab is resumed.
	/// </summary>
	public class TransportAndMeterScrollerFragment : Android.Support.V4.App.Fragment
	{
		private const string transportFragTag = "transportFragment";

		private TransportFragment transportFragment;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.transport_meter_scroller_fragment, container, false);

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

			if (transportFragment != null)
			{
				transportFragment.DisablePage = false;
			}
			WingmanX.Models.AppState.Instance.MeterViewModel.isMetersVisible = true;
		}

		public override void OnPause()
		{
			base.OnPause();

			if (transportFragment != null)
			{
				transportFragment.DisablePage = true;
			}
			WingmanX.Models.AppState.Instance.MeterViewModel.isMetersVisible = false;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			transportFragment = null;
		}

		/// <summary>
		/// Brings the transport page to the front.
		/// </summary>
		public void ShowTransportPage()
		{
			if (ChildFragmentManager.BackStackEntryCount > 0)
			{
				ChildFragmentManager.PopBackStack();
			}
		}
	}
}
