// Stand-in for Android (Mono.Android) used to run the app on this machine: Android.Widget (text, buttons, images, adapters, lists).
// Sizes are estimated from text length and text size (no fonts here).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    /// <summary>
    /// Imitates the Android text, button, image, progress, toast and adapter-list widgets: text
    /// views pass their text through input filters and estimate their size from its length,
    /// compound buttons toggle when clicked, and adapter views rebuild their child rows from the
    /// adapter when it is set or when a BaseAdapter reports a change, with the spinner holding only
    /// its selected row.
    /// </summary>
    public enum ToastLength { Short = 0, Long = 1 }
    public enum SpinnerMode { Dialog = 0, Dropdown = 1 }
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public partial class TextView : View
    {
        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        public partial class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }

        string text = string.Empty;
        IInputFilter[] filters = new IInputFilter[0];
        Color textColor = Color.Black;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal override void SetDefaults() => Paint.TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, 14, Context.Resources.DisplayMetrics);

        public TextPaint Paint { get; } = new TextPaint();
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public string Text { get => text; set => SetText(value, BufferType.Normal); }
        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;
        public InputTypes InputType { get; set; }
        public ImeAction ImeOptions { get; set; }
        public int MaxLines { get; private set; } = int.MaxValue;
        public bool SingleLine { get; private set; }
        public Typeface Typeface { get => Paint.Typeface; set => Paint.Typeface = value; }
        public int CurrentTextColor => textColor.ToArgb();
        internal Color TextColor => textColor;
        internal Color HintTextColor { get; private set; } = Color.Gray;

        /// <summary>Like Android, setText runs the text through the input filters.</summary>
        public void SetText(string value, BufferType type)
        {
            // The BufferType argument is ignored here, whereas on Android it decides what kind of
            // text object the view keeps and returns.
            Java.Lang.ICharSequence source = new Java.Lang.String(value ?? string.Empty);
            foreach (var f in filters)
            {
                var outText = f.FilterFormatted(source, 0, source.Length(), new SpannedString(""), 0, 0);
                if (outText != null) source = outText;
            }
            Replace(source.ToString());
        }

        internal void Replace(string value)
        {
            string old = text;
            text = value ?? string.Empty;
            if (old != text)
            {
                var lp = LayoutParameters;
                if (lp == null || lp.Width == ViewGroup.LayoutParams.WrapContent || lp.Height == ViewGroup.LayoutParams.WrapContent) RequestLayout();
                Invalidate();
            }
        }

        /// <summary>Typing: one key's text goes through the filters against the current text, then is appended.</summary>
        internal void Type(char c)
        {
            Java.Lang.ICharSequence source = new Java.Lang.String(c.ToString());
            var dest = new SpannedString(text);
            foreach (var f in filters)
            {
                var outText = f.FilterFormatted(source, 0, source.Length(), dest, text.Length, text.Length);
                if (outText != null) source = outText;
            }
            Replace(text + source);
        }


        public void SetFilters(IInputFilter[] filters) { this.filters = filters ?? new IInputFilter[0]; }

        public void SetTextColor(Color color) { textColor = color; Invalidate(); }
        public void SetHintTextColor(Color color) { HintTextColor = color; Invalidate(); }

        public float TextSize
        {
            get => Paint.TextSize;
            set => SetTextSize(ComplexUnitType.Sp, value);
        }

        public virtual void SetTextSize(ComplexUnitType unit, float size)
        {
            Paint.TextSize = TypedValue.ApplyDimension(unit, size, Context.Resources.DisplayMetrics);
            RequestLayout();
            Invalidate();
        }

        public void SetTypeface(Typeface tf) { Paint.Typeface = tf; Invalidate(); }
        public void SetTypeface(Typeface tf, TypefaceStyle style) { Paint.Typeface = Typeface.Create(tf, style); Invalidate(); }
        public void SetSingleLine() => SetSingleLine(true);
        public void SetSingleLine(bool singleLine) { SingleLine = singleLine; if (singleLine) MaxLines = 1; RequestLayout(); }
        public void SetMaxLines(int maxLines) { MaxLines = maxLines; RequestLayout(); }
        /// <summary>
        /// Only the maximum is set here; on Android SetLines sets both the minimum and the maximum
        /// line count, so the view is exactly that many lines tall even when it has less text.
        /// </summary>
        public void SetLines(int lines) => SetMaxLines(lines);

        public bool IsInputMethodTarget => this is EditText && IsFocused;

        /// <summary>The IME's action key: listeners first; if none handled it, Done hides the keyboard.</summary>
        public virtual void OnEditorAction(ImeAction actionCode)
        {
            if (EditorAction != null)
            {
                var args = new EditorActionEventArgs(true, actionCode, null);
                EditorAction(this, args);
                if (args.Handled) return;
            }
            // Only Done gets default handling after the listeners; Android's TextView also moves
            // focus forward on Next and backward on Previous, which this stub does not do.
            if (actionCode == ImeAction.Done && WindowToken != null) Host.KeyboardShown = false;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            string shown = text.Length > 0 ? text : Hint ?? string.Empty;
            int padH = PaddingLeft + PaddingRight, padV = PaddingTop + PaddingBottom;
            int avail = MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified ? int.MaxValue : Math.Max(1, MeasureSpec.GetSize(widthMeasureSpec) - padH);
            var lineWidths = shown.Split('\n').Select(Paint.MeasureText).ToArray();
            int lines = SingleLine ? 1 : lineWidths.Sum(w => Math.Max(1, (int)Math.Ceiling(w / avail)));
            lines = Math.Max(1, Math.Min(lines, MaxLines));
            int width = (int)Math.Ceiling(Math.Min(lineWidths.Max(), avail)) + padH;
            int height = (int)Math.Ceiling(lines * TextSize * 1.2f) + padV;
            SetMeasuredDimension(ResolveSize(Math.Max(width, SuggestedMinimumWidth), widthMeasureSpec),
                                 ResolveSize(Math.Max(height, SuggestedMinimumHeight), heightMeasureSpec));
        }

        protected override void OnDraw(Canvas canvas)
        {
            bool hint = text.Length == 0;
            string shown = hint ? Hint : text;
            if (string.IsNullOrEmpty(shown)) return;
            var p = new Paint(Paint) { Color = hint ? HintTextColor : textColor };
            // The text is drawn as a single line from the top-left padding corner, ignoring
            // Gravity, line breaks and wrapping, even though OnMeasure counts wrapped lines;
            // Android lays the text out over several lines and places it by gravity.
            canvas.DrawText(shown, PaddingLeft, PaddingTop + TextSize, p);
        }
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal override void SetDefaults()
        {
            base.SetDefaults();
            Focusable = FocusableInTouchMode = Clickable = true;
            InputType = InputTypes.ClassText;
            SetMinimumHeight((int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 48, Context.Resources.DisplayMetrics));
        }

        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        public void SetSelection(int index) => SetSelection(index, index);
        public void SetSelection(int start, int stop)
        {
            if (start < 0 || start > Text.Length || stop < 0 || stop > Text.Length)
                throw new Java.Lang.IllegalArgumentException("setSelection(" + start + ", " + stop + ") out of range for length " + Text.Length);
            SelectionStart = start; SelectionEnd = stop;
        }

        /// <summary>A tap focuses the field and brings up the soft keyboard.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            bool handled = base.OnTouchEvent(e);
            if (e.ActionMasked == MotionEventActions.Up && Enabled && IsFocused) Host.KeyboardShown = true;
            return handled;
        }
    }

    public partial class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        internal override void SetDefaults() { base.SetDefaults(); Clickable = true; Focusable = true; Gravity = GravityFlags.Center; }
    }

    public partial class CompoundButton : Button
    {
        public partial class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }

        bool isChecked;
        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        internal override void SetDefaults()
        {
            base.SetDefaults();
            SetMinimumWidth((int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 48, Context.Resources.DisplayMetrics));
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                Invalidate();
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            base.PerformClick();
            // This always returns true, while Android's CompoundButton returns whatever the base
            // click handling returned, which is false when there is no click listener.
            return true;
        }
    }

    public partial class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class ImageView : View
    {
        public sealed partial class ScaleType : Java.Lang.Object
        {
            readonly string name;
            ScaleType(string name) { this.name = name; }
            public static readonly ScaleType Matrix = new ScaleType("MATRIX"), FitXy = new ScaleType("FIT_XY"), FitStart = new ScaleType("FIT_START"),
                FitCenter = new ScaleType("FIT_CENTER"), FitEnd = new ScaleType("FIT_END"), Center = new ScaleType("CENTER"),
                CenterCrop = new ScaleType("CENTER_CROP"), CenterInside = new ScaleType("CENTER_INSIDE");
            public override string ToString() => name;
        }

        Drawable drawable;
        ScaleType scaleType = ScaleType.FitCenter;

        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public Drawable Drawable => drawable;
        public bool CropToPadding { get; set; }
        public bool AdjustViewBounds { get; private set; }
        internal Color? ColorFilter { get; private set; }
        internal PorterDuff.Mode ColorFilterMode { get; private set; }

        public void SetImageResource(int resId) => SetImageDrawable(resId == 0 ? null : Context.GetDrawable(resId));
        public void SetImageDrawable(Drawable drawable) { this.drawable = drawable; Invalidate(); }
        /// <summary>
        /// The scale type is stored, but OnDraw ignores it and always stretches the drawable over
        /// the padded area, as FitXy would; Android scales the image by the chosen type.
        /// </summary>
        public void SetScaleType(ScaleType scaleType) => this.scaleType = scaleType;
        public void SetAdjustViewBounds(bool adjustViewBounds) => AdjustViewBounds = adjustViewBounds;
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { ColorFilter = color; ColorFilterMode = mode; Invalidate(); }
        public void SetColorFilter(Color color) => SetColorFilter(color, PorterDuff.Mode.SrcAtop);
        public void ClearColorFilter() { ColorFilter = null; ColorFilterMode = null; Invalidate(); }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The size is always 48 dp square, or the minimum size if that is larger, whatever the
            // drawable and AdjustViewBounds are; Android sizes a wrap-content ImageView from the
            // drawable's intrinsic size.
            int side = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 48, Context.Resources.DisplayMetrics);
            SetMeasuredDimension(ResolveSize(Math.Max(side, SuggestedMinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(side, SuggestedMinimumHeight), heightMeasureSpec));
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (drawable == null) return;
            drawable.SetBounds(PaddingLeft, PaddingTop, Width - PaddingRight, Height - PaddingBottom);
            drawable.Draw(canvas);
        }
    }

    public partial class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        internal override void SetDefaults() { base.SetDefaults(); Clickable = true; Focusable = true; }
    }

    public partial class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int side = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 48, Context.Resources.DisplayMetrics);
            SetMeasuredDimension(ResolveSize(side, widthMeasureSpec), ResolveSize(side, heightMeasureSpec));
        }
    }

    public partial class Toast : Java.Lang.Object
    {
        Toast(Context context, string text, ToastLength duration) { Context = context; Text = text; Duration = duration; }
        public Context Context { get; }
        public string Text { get; }
        public ToastLength Duration { get; set; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context, text, duration);
        public void Show() => Context.Host.ShowToast(Text, Duration);
        /// <summary>
        /// Cancel does nothing here; on Android it hides a toast that is showing, or keeps a
        /// pending one from appearing.
        /// </summary>
        public void Cancel() { }
    }

    // ---------------------------------------------------------------- adapters

    public partial interface IAdapter : IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public partial interface IListAdapter : IAdapter { }

    public partial interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        internal event Action Changed;

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract partial class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) =>
            this[position] is Java.Lang.Object o ? o : new Java.Lang.ValueHolder(this[position]);
    }

    public partial class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly List<T> objects;
        readonly int resource, fieldId;
        int dropDownResource;

        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : this(context, textViewResourceId, 0, objects) { }
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : this(context, textViewResourceId, 0, objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects)
        {
            // The items are copied into a new list, so later changes to the caller's list are not
            // seen, even after NotifyDataSetChanged; Android's ArrayAdapter keeps using the list
            // it was given.
            Context = context; this.resource = dropDownResource = resource; fieldId = textViewResourceId; this.objects = new List<T>(objects);
        }

        public Context Context { get; }
        public override int Count => objects.Count;
        public override T this[int position] => objects[position];
        public override long GetItemId(int position) => position;
        public void SetDropDownViewResource(int resource) => dropDownResource = resource;

        public override View GetView(int position, View convertView, ViewGroup parent) => CreateViewFromResource(resource, position, convertView, parent);
        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => CreateViewFromResource(dropDownResource, position, convertView, parent);

        View CreateViewFromResource(int res, int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
                view = Android.Resource.IsFramework(res) ? new TextView(Context) { Id = Android.Resource.Id.Text1 }
                    : LayoutInflater.From(Context).Inflate(res, parent, false);
            TextView text = fieldId == 0 ? view as TextView : view.FindViewById<TextView>(fieldId);
            if (text == null) throw new Java.Lang.IllegalStateException("ArrayAdapter requires the resource ID to be a TextView");
            text.Text = objects[position]?.ToString();
            return view;
        }
    }

    /// <summary>Rows come from the adapter (the host calls GetView); a tap on a row raises ItemClick.</summary>
    public abstract partial class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        public partial class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public partial class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        IAdapter adapter;

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal IAdapter RawAdapter
        {
            get => adapter;
            set
            {
                if (adapter is BaseAdapter oldBase) oldBase.Changed -= OnDataChanged;
                adapter = value;
                if (adapter is BaseAdapter newBase) newBase.Changed += OnDataChanged;
                OnDataChanged();
            }
        }

        public int Count => adapter?.Count ?? 0;
        internal abstract void OnDataChanged();

        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        internal void FireItemSelected(int position)
        {
            if (position >= 0) ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(0), position, adapter?.GetItemId(position) ?? position));
        }
    }

    public partial class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public IListAdapter Adapter { get => (IListAdapter)RawAdapter; set => RawAdapter = value; }

        internal override void OnDataChanged()
        {
            RemoveAllViews();
            var a = RawAdapter;
            if (a == null) return;
            // Every row is created at once, with no convertView to reuse and no scrolling;
            // Android's ListView creates only the visible rows and hands recycled views back to
            // GetView.
            for (int i = 0; i < a.Count; i++)
            {
                var row = a.GetView(i, null, this);
                if (row != null) AddView(row, row.LayoutParameters ?? new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent));
            }
        }

        protected override LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int used = PaddingTop + PaddingBottom, maxW = 0;
            foreach (var c in Children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                c.Measure(GetChildMeasureSpec(widthMeasureSpec, PaddingLeft + PaddingRight, LayoutParams.MatchParent), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                used += c.MeasuredHeight;
                maxW = Math.Max(maxW, c.MeasuredWidth);
            }
            SetMeasuredDimension(ResolveSize(maxW + PaddingLeft + PaddingRight, widthMeasureSpec), ResolveSize(Math.Max(used, SuggestedMinimumHeight), heightMeasureSpec));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int y = PaddingTop;
            foreach (var c in Children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                c.Layout(PaddingLeft, y, PaddingLeft + c.MeasuredWidth, y + c.MeasuredHeight);
                y += c.MeasuredHeight;
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled) return true;
            if (e.ActionMasked == MotionEventActions.Up)
            {
                for (int i = 0; i < ChildCount; i++)
                {
                    var c = GetChildAt(i);
                    if (e.GetY() >= c.Top && e.GetY() < c.Bottom)
                    {
                        PerformItemClick(c, i, RawAdapter.GetItemId(i));
                        break;
                    }
                }
            }
            return true;
        }
    }

    /// <summary>Shows the selected row (built by the adapter); ItemSelected follows a layout after the selection changes.</summary>
    public partial class Spinner : AdapterView
    {
        int selected = InvalidPosition, notified = InvalidPosition;

        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Spinner(Context context, SpinnerMode mode) : base(context) { Mode = mode; }
        /// <summary>
        /// defStyleAttr is dropped here instead of being passed on to the base constructor as
        /// Android does.
        /// </summary>
        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        internal override void SetDefaults() { base.SetDefaults(); Clickable = true; }

        public SpinnerMode Mode { get; } = SpinnerMode.Dropdown;
        public ISpinnerAdapter Adapter { get => (ISpinnerAdapter)RawAdapter; set => RawAdapter = value; }
        public int SelectedItemPosition => selected;
        public Drawable PopupBackground { get; private set; }
        public GravityFlags Gravity { get; private set; }
        public void SetPopupBackgroundDrawable(Drawable background) => PopupBackground = background;
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        public void SetSelection(int position) => SetSelection(position, false);
        /// <summary>
        /// The animate flag is ignored in this stub.
        /// </summary>
        public void SetSelection(int position, bool animate)
        {
            if (position < 0 || position >= Count) return;
            if (selected == position) return;
            selected = position;
            ShowSelected();
        }

        internal override void OnDataChanged()
        {
            if (Count == 0) selected = InvalidPosition;
            else if (selected < 0 || selected >= Count) selected = 0;
            ShowSelected();
        }

        void ShowSelected()
        {
            RemoveAllViews();
            if (selected >= 0 && RawAdapter != null)
            {
                var v = RawAdapter.GetView(selected, null, this);
                if (v != null) AddView(v);
            }
            RequestLayout();
        }

        /// <summary>The texts of the rows (as the drop-down would show them).</summary>
        internal IList<string> ItemTexts()
        {
            var list = new List<string>();
            for (int i = 0; i < Count; i++)
            {
                var v = ((ISpinnerAdapter)RawAdapter).GetDropDownView(i, null, this);
                list.Add(FirstText(v) ?? RawAdapter.GetItem(i)?.ToString());
            }
            return list;
        }

        static string FirstText(View v)
        {
            if (v is TextView t) return t.Text;
            if (v is ViewGroup g) for (int i = 0; i < g.ChildCount; i++) if (FirstText(g.GetChildAt(i)) is string s) return s;
            return null;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int w = 0, h = 0;
            if (ChildCount > 0)
            {
                var c = GetChildAt(0);
                c.Measure(GetChildMeasureSpec(widthMeasureSpec, PaddingLeft + PaddingRight, LayoutParams.MatchParent),
                          GetChildMeasureSpec(heightMeasureSpec, PaddingTop + PaddingBottom, LayoutParams.WrapContent));
                w = c.MeasuredWidth; h = c.MeasuredHeight;
            }
            SetMeasuredDimension(ResolveSize(w + PaddingLeft + PaddingRight, widthMeasureSpec), ResolveSize(Math.Max(h + PaddingTop + PaddingBottom, SuggestedMinimumHeight), heightMeasureSpec));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (ChildCount > 0)
            {
                var c = GetChildAt(0);
                c.Layout(PaddingLeft, PaddingTop, PaddingLeft + c.MeasuredWidth, PaddingTop + c.MeasuredHeight);
            }
            if (selected != notified)
            {
                notified = selected;
                int position = selected;
                Post(() => FireItemSelected(position));
            }
        }
    }
}
