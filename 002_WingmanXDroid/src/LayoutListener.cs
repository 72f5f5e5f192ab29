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
		private Action layoutAction;
		private ViewTreeObserver observer;

		public LayoutListener (Action onLayout, ViewTreeObserver removeMeFrom)
		{
			layoutAction = onLayout;
			observer = removeMeFrom;
		}

		/// <summary>
		/// The listener runs once. The action runs first, then the listener removes itself from the
		/// observer passed in. That must be the same observer it was added to.
		/// </summary>
		public void OnGlobalLayout()
		{
			layoutAction();
			observer.RemoveOnGlobalLayoutListener(this);
		}
	}

}
