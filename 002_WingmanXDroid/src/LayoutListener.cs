using System;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.OS;

namespace WingmanX.Droid
{
	/// <summary>
	/// Listener that is called once when a layout changed is registered listener is invoked once then immediately removed
	/// </summary>
	public class LayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
	{
		private Action todo;
		private ViewTreeObserver t;

		public LayoutListener (Action onLayout, ViewTreeObserver removeMeFrom)
		{
			todo = onLayout;
			t = removeMeFrom;
		}

		public void OnGlobalLayout()
		{
			todo();
			t.RemoveOnGlobalLayoutListener(this);
		}
	}

}
