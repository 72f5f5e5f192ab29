/*
 * Lays out a track-rename editor as a ViewGroup holding a colored button, a label stacked over it,
 * and a single-line text field, placed using the horizontal geometry from
 * BoundsCalculators.CalculateBounds. Nothing is laid out or drawn until Meter is assigned. Each
 * layout pass focuses the text field and shows the soft keyboard. Enter, caught either before the
 * IME or by the key listener, sends the text to the view model's EditChannelStripName and clears
 * the parent's IsEditingTrackName flag; Back clears the flag without saving.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using WingmanX.ViewModels;
using WingmanX.Droid.HelperViews;
using WingmanX.Droid.Utilities;
using Android.Text;
using WingmanX.Models.Meters;

namespace WingmanX.Droid.Meters
{
	public interface ITrackNameEditor {
		bool IsEditingTrackName { get; set; }
	}

	public class TrackEditedArgs {

		public TrackEditedArgs(string newName, IMeter meter, bool userAllowedToArm) {
			NewName = newName;
			Meter = meter;
			UserAllowedToArm = userAllowedToArm;
		}

		public string NewName { get; set; }
		public IMeter Meter { get; set; }
		public bool UserAllowedToArm { get; set; }

	}

	public class TrackEditField : ViewGroup
	{
		/// <summary>
		/// Only the (Context, ITrackNameEditor) constructor sets this; Back, Enter and the key
		/// listener all write its IsEditingTrackName.
		/// </summary>
		public ITrackNameEditor editorParent;

		private IMeter meter;
		public IMeter Meter {
			get {
				return meter;
			}
			// The value must be non-null, because TrackName is read at once; renameField exists by
			// then, since every constructor calls Initialize.
			set {
				meter = value;
				renameField.Text = meter.TrackName;
				// Places the cursor after the last character so typing appends.
				renameField.SetSelection(meter.TrackName.Length);
			}
		}
		public IMeterViewModel MetersViewModel { get; set; }
		public bool userAllowedToArm { get; set; }
		public EditText renameField { get; set; }

		private Button enableButton;
		private TextView armLabel;
		/// <summary>
		/// Reused and overwritten on every layout pass.
		/// </summary>
		private BoundsArgs bounds = new BoundsArgs();
		private Color enableTextColor = Color.White;

		public TrackEditField(Context context, ITrackNameEditor parent) : base(context) {
			editorParent = parent;
			Initialize();
		}
		public TrackEditField(Context context, IAttributeSet attrs) : base(context, attrs) {
			Initialize();
		}
		public TrackEditField(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
			Initialize();
		}

		void Initialize() {
			enableButton = new Button(Context);
			enableButton.SetTextColor(enableTextColor);
			AddView(enableButton);

			armLabel = new TextView(Context);
			armLabel.SetTextColor(Color.White);
			armLabel.Click += OnArmClick;
			armLabel.Elevation = 100;
			armLabel.Gravity = GravityFlags.Center;
			AddView(armLabel);

			renameField = new UnfocusableEditText(Context, null);
			renameField.SetTextColor(Color.Black);
			renameField.SetMaxLines(1);
			renameField.SetSingleLine();

			// Input is capped at 12 characters, then also passes through TrackNameFilter.
			renameField.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(12), new TrackNameFilter() });
			renameField.SetOnKeyListener(new ChannelStripNameTextSaver(this));

			// Disable autocomplete for text.
			renameField.InputType |= InputTypes.TextFlagNoSuggestions;
			renameField.SetTextSize(ComplexUnitType.Dip, 16);
			AddView(renameField);
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) {
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			int nWidth = MeasureSpec.GetSize(widthMeasureSpec);
			int nHeight = MeasureSpec.GetSize(heightMeasureSpec);

			SetMeasuredDimension(nWidth, nHeight);
		}

		/// <summary>
		/// Runs before the soft keyboard handles the key, so Back and Enter are seen here first.
		/// </summary>
		public override bool DispatchKeyEventPreIme(KeyEvent e) {
			switch (e.KeyCode) {
				case Keycode.Back:
					// Only the down event is consumed; the matching up event goes to the base
					// handler.
					if (e.Action == KeyEventActions.Down) {
						editorParent.IsEditingTrackName = false;
						return true; // done
					}
					break;
				case Keycode.Enter:
					if (e.Action == KeyEventActions.Down) {
						MetersViewModel.EditChannelStripName(Meter, renameField.Text);
						editorParent.IsEditingTrackName = false;
						return true;
					}
					break;
			}
			return base.DispatchKeyEventPreIme(e);
		}

		protected override void OnLayout(bool changed, int l, int t, int r, int b) {
			// With no meter there is no label text or name to show, so layout is skipped.
			if (Meter == null) { return; }

			Rect rc = new Rect(0, 0, r - l, b - t);
			// Horizontal mode, unlinked on both sides, no automix bubbles: the enable box sits at
			// the left, ENABLE_HEIGHT wide and inset top and bottom, and the meter area to its
			// right holds the text field.
			BoundsCalculators.CalculateBounds(bounds, rc, false, false, false, DisplayUtils.Tablet(), false);

			enableButton.Measure(MeasureSpec.MakeMeasureSpec(bounds.EnableBounds.Width(), MeasureSpecMode.Exactly),
				         MeasureSpec.MakeMeasureSpec(bounds.EnableBounds.Height(), MeasureSpecMode.Exactly));
			enableButton.Layout(bounds.EnableBounds.Left, bounds.EnableBounds.Top, bounds.EnableBounds.Right, bounds.EnableBounds.Bottom);


			// The label covers the same rectangle as the button, and its elevation of 100 draws it
			// on top.
			armLabel.Measure(MeasureSpec.MakeMeasureSpec(bounds.EnableBounds.Width(), MeasureSpecMode.Exactly),
				         MeasureSpec.MakeMeasureSpec(bounds.EnableBounds.Height(), MeasureSpecMode.Exactly));
			armLabel.SetText(Meter.ShortLabel, TextView.BufferType.Normal);
			armLabel.Layout(bounds.EnableBounds.Left, bounds.EnableBounds.Top, bounds.EnableBounds.Right, bounds.EnableBounds.Bottom);
			// Width and Height already hold the new size after Layout, so a 40 by 60 px label gets
			// 20 px text.
			armLabel.SetTextSize(ComplexUnitType.Px, 0.50f * Math.Min(armLabel.Width, armLabel.Height));

			renameField.Measure(MeasureSpec.MakeMeasureSpec(bounds.MeterBounds.Width(), MeasureSpecMode.Exactly),
				        MeasureSpec.MakeMeasureSpec(bounds.MeterBounds.Height(), MeasureSpecMode.Exactly));
			renameField.Layout(bounds.MeterBounds.Left, bounds.MeterBounds.Top, bounds.MeterBounds.Right, bounds.MeterBounds.Bottom);

			// Now make the channelMeter text panel for editing 
			renameField.RequestFocus();
			DisplayUtils.showSoftKeyboard(Context, renameField);
		}

		protected override void DispatchDraw(Canvas canvas) {
			if (Meter == null) { return; }

			// Fills the whole view white before the children draw over it.
			canvas.DrawColor(Color.White);
			ColorArmBox();
			base.DispatchDraw(canvas);
		}

		/// <summary>
		/// Color priority: disabled is black, then a BLUE_METER flag is blue, armed is red, not
		/// armable is dark gray, otherwise gray.
		/// </summary>
		public void ColorArmBox() {
			Color next;

			if (!Meter.Enabled) {
				next = Color.Black;
			} else if (Meter.DispExtras.HasFlag(MeterSpecialDisplayInfo.BLUE_METER)) {
				next = Color.Blue;
			} else if (Meter.Armed) {
				next = Color.Red;
			} else if (!Meter.Armable) {
				next = Color.DarkGray;
			} else {
				next = Color.Gray;
			}
			// SetBackgroundColor is called only when the color differs from the button's
			// DrawingCacheBackgroundColor.
			if (enableButton.DrawingCacheBackgroundColor != next) {
				enableButton.SetBackgroundColor(next);
			}
		}

		void OnArmClick(object sender, EventArgs e) {
			// Toggles only when all four hold: the user may arm, and the meter is armable and
			// enabled, and a view model is set.
			if (userAllowedToArm && Meter.Armable && Meter.Enabled && MetersViewModel != null) {
				MetersViewModel.ToggleTrackArm(Meter.Type, Meter.index, Meter.Linked);
			}
		}

		public override bool OnInterceptTouchEvent(MotionEvent ev) {
			// Never intercepts, so touches always reach the button, label and text field.
			return false; // let child controls play for themselves, we're not into it
		}

		/// <summary>
		/// The keyboard shown during layout is hidden only when a caller invokes this.
		/// </summary>
		public void KillKeyboard() {
			DisplayUtils.hideSoftKeyboard(Context, renameField);
		}
	}

	/// <summary>
	/// Key listener on the text field that saves the name on Enter.
	/// </summary>
	class ChannelStripNameTextSaver : Java.Lang.Object, View.IOnKeyListener
	{

		TrackEditField TrackEditField;
		public ChannelStripNameTextSaver(TrackEditField trackEditField) {
			this.TrackEditField = trackEditField;
		}

		public void CancelAction() {
			TrackEditField.editorParent.IsEditingTrackName = false;
		}

		public void SaveAction() {
			TrackEditField.MetersViewModel.EditChannelStripName(TrackEditField.Meter, TrackEditField.renameField.Text);
			CancelAction();
		}

		public bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e) {
			if ((e.Action == KeyEventActions.Down) && (keyCode == Keycode.Enter)) {
				SaveAction();
			}
			// Always returns false, so the key event is never marked handled here.
			return false;
		}
	}
}
