/*
 * Binds the view model's available devices to list rows, each with the device name and an identify
 * button. GetView reuses recycled rows and colours the last-connected device green. On the row
 * being connected to it swaps the button for a progress spinner, and swaps it back afterwards. The
 * button's tag holds the row position, which OnIDButtonClick passes to the view model's
 * IdentifyDevice.
 */
using System;
using System.Collections.Generic;

using Android.Bluetooth;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Views.Animations;

using WingmanX.Models;
using WingmanX.ViewModels;

using WingmanX.Droid.HelperViews;

namespace WingmanX.Droid.DeviceList
{
    public class DeviceListAdapter : BaseAdapter<DeviceInfo>
    {
        readonly Android.App.Activity Activity;
        readonly DeviceListViewModel ViewModel;

        /// <summary>
        /// Marks a progress bar as the spinner that replaced the identify button, so a recycled row
        /// can find it with FindViewWithTag.
        /// </summary>
        const int SpinnerTag = -1;

        public DeviceListAdapter(Android.App.Activity activity, DeviceListViewModel viewModel)
        {
            Activity = activity;
            ViewModel = viewModel;
        }

        public override DeviceInfo this[int position] {  get { return DeviceList[position]; } }
        public override int Count
        {
            get
            {
                // A null device list counts as empty, so no rows are shown.
                if (DeviceList == null)
                {
                    return 0;
                }
                else
                {
                    return DeviceList.Count;
                }
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            ImageButton button = null;
            ProgressBar bar = null;
            bool findFailed = false;

            WingmanX.Models.DeviceInfo device = DeviceList[position];

            if(view == null)
			{
				view = Activity.LayoutInflater.Inflate(Resource.Layout.device_list_item, null);
			}
			else
			{
				// The handler is hooked again below on every call, so it is unhooked first.
				// Without this, each reuse would stack another subscription and one click would
				// call IdentifyDevice several times.
				button = view.FindViewById<ImageButton>(Resource.Id.device_list_item_button);
				if (button != null)
				{
					button.Click -= OnIDButtonClick;
				}
				else
				{
					// A recycled row without a button is holding the spinner, so the second lookup
					// below is skipped.
					findFailed = true;
				}
			}

			// Fill in views
            TextView label = view.FindViewById<TextView>(Resource.Id.device_list_item_label);
            label.Text = device.DisplayName;

			// Spit out last-connected devices with slightly different color text
            if (device.AdvertisementEquals(ViewModel.LastDevice))
            {
                label.SetTextColor(Color.Rgb(0, 127, 0));
            }
            else
            {
                label.SetTextColor(Color.Black);
            }

			if (button == null && !findFailed) // As an optimization if stuff failed before don't try a third time.
			{
                button = view.FindViewById<ImageButton>(Resource.Id.device_list_item_button);
			}
			bar = view.FindViewWithTag(SpinnerTag) as ProgressBar;

            // Swap ID button out with a progress bar if this is the device in question.
            if (device.AdvertisementEquals(ViewModel.DeviceToConnectTo))
            {
                // Swaps only while the row still has its button and no spinner. The spinner reuses
                // the button's layout parameters, so it takes the same slot.
                if (bar == null && button != null)
                {
                    ViewGroup group = button.Parent as ViewGroup;
                    if (group != null)
                    {
                        var buttonParams = button.LayoutParameters;
                        group.RemoveView(button);
                        button.Dispose();
                        button = null;

                        bar = new ProgressBar(Activity);
                        bar.Tag = SpinnerTag;
                        group.AddView(bar, buttonParams);
                    }
                }
            }
            else if (button == null && bar != null)
            {
                // The row no longer belongs to the device being connected to but still shows a
                // spinner. An identify button is rebuilt in the spinner's slot with the same id,
                // so later lookups by id find it again.
                ViewGroup group = bar.Parent as ViewGroup;
                if (group != null)
                {
                    var barParams = bar.LayoutParameters;
                    group.RemoveView(bar);
                    bar.Dispose();
                    bar = null;

                    button = new ImageButton(Activity);
                    button.SetImageResource(Resource.Drawable.searching);
                    button.Id = Resource.Id.device_list_item_button;
					button.SetBackgroundColor(Color.Transparent);
					button.SetScaleType(ImageView.ScaleType.FitEnd);
					button.SetPadding(0, 0, 0, 0);
					button.CropToPadding = true;
					button.SetAdjustViewBounds(false);

                    group.AddView(button, barParams);
                }
            }

            if (button != null)
            {
                // OnIDButtonClick casts this position back to an index into AvailableDevices.
                button.Tag = position;
                button.Click += OnIDButtonClick;
                // While a device is being identified, only that device's button is enabled;
                // otherwise all are disabled while connecting, and all enabled when idle. For
                // example, with row 2 identifying, rows 0, 1 and 3 show greyed out.
                bool buttonEnabled = true;
                if (null != ViewModel.DeviceToID)
                {
                    buttonEnabled = device.AdvertisementEquals(ViewModel.DeviceToID);
                }
                else if (ViewModel.Connecting)
                {
                    buttonEnabled = false;
                }

				HelperViews.ImageButtonGreyerOutter.SetImageButtonEnabled(Activity, buttonEnabled, button, Resource.Drawable.searching);
            }

            return view;
        }

        void OnIDButtonClick(object sender, EventArgs e)
        {
            ImageButton ib = sender as ImageButton;
            if (ib != null)
            {
                ViewModel.IdentifyDevice((int)ib.Tag);
            }
        }

        /// <summary>
        /// Reads straight from the view model on each use, so this adapter keeps no list of its
        /// own.
        /// </summary>
        IList<DeviceInfo> DeviceList
        {
			get
			{ 
				return ViewModel.AvailableDevices;
			}
        }
    }
}
