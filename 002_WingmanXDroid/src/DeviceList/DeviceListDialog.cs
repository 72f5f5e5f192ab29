/*
 * Shows the device list in a full-screen-themed alert dialog sized to the visible window. Row taps
 * go to the view model's DeviceSelected and the Close button goes to CloseDeviceList. The adapter
 * is supplied after construction through the Adapter setter.
 */
using System;
using System.Linq;
using Android.App;
using Android.Widget;
using Android.Views;
using Android.OS;
using Android.Content;
using Android.Graphics;
using Android.Bluetooth;

using Android.Util;

using WingmanX.Models;
using WingmanX.ViewModels;

using WingmanX.Droid.HelperViews;

namespace WingmanX.Droid.DeviceList
{
	public class DeviceListDialog : AlertDialog
	{
		ListView DeviceListView;
		DeviceListAdapter _adapter;
        readonly DeviceListViewModel ViewModel;

		public DeviceListDialog(Activity activity, DeviceListViewModel viewModel)
			: base(activity, Resource.Style.Theme_EasyConnect_FullScreenDialog)
		{
            this.SetTitle("Devices Found");

            // Get rect for sizing.
			Rect previousDisplayFrame = new Rect();
			activity.Window.DecorView.GetWindowVisibleDisplayFrame(previousDisplayFrame);

			// Inflate content view.
			var view = activity.LayoutInflater.Inflate(Resource.Layout.device_list_content, null);
			// The content is at least 80% of the visible frame height; a 1000-pixel frame gives
			// 800 pixels.
			view.SetMinimumHeight((int)(previousDisplayFrame.Height() * 0.8f));

            // Set size of dialog.						
            int width = (int)TypedValue.ApplyDimension(ComplexUnitType.Mm, 68f, Application.Context.Resources.DisplayMetrics);
            int height = (int)TypedValue.ApplyDimension(ComplexUnitType.Mm, 100f, Application.Context.Resources.DisplayMetrics);

            width = Math.Min(width, previousDisplayFrame.Width());
            height = Math.Min(height, previousDisplayFrame.Height());

            this.Window.SetLayout(width, height);

            // Get controls.
            DeviceListView = view.FindViewById<ListView>(Resource.Id.device_listview);
			DeviceListView.ItemClick += OnItemClick;

			ViewModel = viewModel;

			SetView(view);
			
			// Back or a tap outside won't dismiss the dialog; it closes through the Close button
			// and the view model.
			this.SetCancelable(false);

			this.SetButton((int)DialogButtonType.Negative, "Close", CloseButtonHandler);
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		void CloseButtonHandler(object sender, DialogClickEventArgs e)
		{
			ViewModel.CloseDeviceList();
		}

		void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// The tapped row position is used as an index into the view model's available devices.
			ViewModel.DeviceSelected(e.Position);
		}

		public DeviceListAdapter Adapter
		{
			set
			{
				_adapter = value;
				if (DeviceListView != null)
				{
					DeviceListView.Adapter = _adapter;
				}
			}
		}
	}
}
