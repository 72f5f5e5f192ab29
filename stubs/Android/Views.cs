// Stand-in for Android (Mono.Android) used to run the app on this machine: Android.Views (views, events, windows, input method).
// Views form a real tree; the host measures, lays out and draws it on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, FillHorizontal = 7, CenterVertical = 16, Top = 48,
        Bottom = 80, FillVertical = 112, Center = 17, Fill = 119, Start = 0x800003, End = 0x800005
    }

    public enum TextAlignment { Inherit = 0, Gravity = 1, TextStart = 2, TextEnd = 3, Center = 4, ViewStart = 5, ViewEnd = 6 }
    public enum MeasureSpecMode { Unspecified = 0, Exactly = 0x40000000, AtMost = unchecked((int)0x80000000) }
    public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }

    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 0x80, Fullscreen = 0x400, Secure = 0x2000 }


    public enum Keycode { Unknown = 0, Home = 3, Back = 4, Num0 = 7, Num1 = 8, DpadCenter = 23, Space = 62, Tab = 61, Enter = 66, Del = 67, Menu = 82, Escape = 111 }
    public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

    [Flags]
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, Mask = 255 }

    [Flags]
    public enum MetaKeyStates { None = 0 }

    public partial interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
    }

    public abstract partial class InputEvent : Java.Lang.Object { }

    public sealed partial class MotionEvent : InputEvent
    {
        float x, y;
        MotionEvent() { }

        /// <summary>
        /// metaState is ignored here, and RawX/RawY stay 0. In Android, an obtained event reports
        /// the given x and y as its raw coordinates too.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState) =>
            new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y };


        public MotionEventActions Action { get; set; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public float RawX { get; internal set; }
        public float RawY { get; internal set; }
        public float GetX() => x;
        public float GetY() => y;
        public void Recycle() { }
        public override string ToString() => $"MotionEvent {{ action={Action} x={x} y={y} }}";
    }

    public partial class KeyEvent : InputEvent
    {
        /// <summary>
        /// Android leaves DownTime and EventTime at 0 for this constructor; this stub stamps both
        /// with the current tick count.
        /// </summary>
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; DownTime = EventTime = System.Environment.TickCount64; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
        public long DownTime { get; }
        public long EventTime { get; }
        public override string ToString() => $"KeyEvent {{ action={Action} keyCode={KeyCode} }}";
    }

    public sealed partial class ViewTreeObserver : Java.Lang.Object
    {
        public partial interface IOnGlobalLayoutListener : IJavaObject
        {
            void OnGlobalLayout();
        }

        readonly List<IOnGlobalLayoutListener> listeners = new List<IOnGlobalLayoutListener>();

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => listeners.Add(listener);
        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener victim) => listeners.Remove(victim);

        internal void MergeInto(ViewTreeObserver other)
        {
            other.listeners.AddRange(listeners);
            listeners.Clear();
        }

        public void DispatchOnGlobalLayout()
        {
            foreach (var l in listeners.ToArray()) l.OnGlobalLayout();
        }
    }

    public partial class View : Java.Lang.Object
    {
        public const int NoId = -1;

        public partial interface IOnKeyListener : IJavaObject
        {
            bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e);
        }

        public partial class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public partial class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }

        public partial class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }

        public static partial class MeasureSpec
        {
            const int ModeMask = unchecked((int)0xC0000000);
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);
            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);
        }

        ViewStates visibility = ViewStates.Visible;
        bool enabled = true;
        int measuredWidth, measuredHeight;
        bool measuredSet;
        ViewGroup.LayoutParams layoutParams;
        Drawable background;
        ViewTreeObserver floatingObserver;
        IOnKeyListener keyListener;
        EventHandler click;

        internal Window AttachedWindow;
        internal bool LayoutRequestedFlag = true;
        internal bool HasBeenLaidOut;

        public View(Context context) { Context = context ?? Android.App.Application.Context; SetDefaults(); }
        public View(Context context, IAttributeSet attrs) : this(context) { if (attrs != null) LayoutAttributes.Apply(this, attrs); }
        /// <summary>
        /// The style arguments are ignored in this stub. Android applies the default style
        /// attribute and resource before the XML attributes.
        /// </summary>
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Context = Android.App.Application.Context; SetDefaults(); }

        /// <summary>Class defaults, set before the XML attributes are applied (as the framework's constructors do).</summary>
        internal virtual void SetDefaults() { }

        public Context Context { get; }
        public Android.Content.Res.Resources Resources => Context.Resources;
        public virtual int Id { get; set; } = NoId;
        public Java.Lang.Object Tag { get; set; }
        public IViewParent Parent { get; internal set; }
        public View RootView { get { View v = this; while (v.Parent is View p) v = p; return v; } }

        public ViewGroup.LayoutParams LayoutParameters
        {
            get => layoutParams;
            set { layoutParams = value ?? throw new Java.Lang.NullPointerException("Layout parameters cannot be null"); RequestLayout(); }
        }
        internal void SetLayoutParamsQuietly(ViewGroup.LayoutParams lp) => layoutParams = lp;

        public ViewStates Visibility
        {
            get => visibility;
            set
            {
                if (visibility == value) return;
                visibility = value;
                if (value != ViewStates.Visible) AttachedWindow?.ClearFocusIn(this);
                RequestLayout();
                Invalidate();
            }
        }

        public virtual bool Enabled
        {
            get => enabled;
            set { if (enabled != value) { enabled = value; Invalidate(); } }
        }

        /// <summary>
        /// A plain property here. Android's setter also redraws the view and passes the selected
        /// state down to a group's children.
        /// </summary>
        public bool Selected { get; set; }
        public bool Clickable { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public float Elevation { get; set; }
        /// <summary>
        /// Alpha and Elevation are only stored here, and Draw does not apply them. Android renders
        /// the view with its alpha and shadow.
        /// </summary>
        public float Alpha { get; set; } = 1f;
        public bool ClipToOutline { get; set; }
        public Color DrawingCacheBackgroundColor { get; set; }
        public TextAlignment TextAlignment { get; set; } = TextAlignment.Gravity;
        public string ContentDescription { get; set; }

        public bool IsFocused => AttachedWindow != null && AttachedWindow.FocusedView == this;
        public bool IsAttachedToWindow => AttachedWindow != null;
        public IBinder WindowToken => AttachedWindow?.Token;

        internal bool IsSelfOrDescendantOf(View ancestor)
        {
            for (View v = this; v != null; v = v.Parent as View) if (v == ancestor) return true;
            return false;
        }

        // ---------- geometry ----------
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        public int MeasuredWidth => measuredWidth;
        public int MeasuredHeight => measuredHeight;
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public int MinimumWidth { get; private set; }
        public int MinimumHeight { get; private set; }
        /// <summary>
        /// Android's suggested minimum is the larger of the minimum size and the background's
        /// minimum size; this stub ignores the background.
        /// </summary>
        protected int SuggestedMinimumWidth => MinimumWidth;
        protected int SuggestedMinimumHeight => MinimumHeight;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom;
            RequestLayout();
        }
        public void SetMinimumHeight(int minHeight) { MinimumHeight = minHeight; RequestLayout(); }
        public void SetMinimumWidth(int minWidth) { MinimumWidth = minWidth; RequestLayout(); }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            measuredSet = false;
            // OnMeasure runs on every call here. Android skips it and reuses the last measurement
            // when the specs are unchanged and no layout was requested.
            OnMeasure(widthMeasureSpec, heightMeasureSpec);
            if (!measuredSet)
                throw new Java.Lang.IllegalStateException(GetType().Name + "#onMeasure() did not set the measured dimension by calling setMeasuredDimension()");
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) =>
            SetMeasuredDimension(GetDefaultSize(SuggestedMinimumWidth, widthMeasureSpec), GetDefaultSize(SuggestedMinimumHeight, heightMeasureSpec));

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            this.measuredWidth = measuredWidth; this.measuredHeight = measuredHeight; measuredSet = true;
        }

        public static int GetDefaultSize(int size, int measureSpec) =>
            MeasureSpec.GetMode(measureSpec) == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(measureSpec);

        public static int ResolveSize(int size, int measureSpec)
        {
            int specSize = MeasureSpec.GetSize(measureSpec);
            switch (MeasureSpec.GetMode(measureSpec))
            {
                case MeasureSpecMode.Exactly: return specSize;
                case MeasureSpecMode.AtMost: return Math.Min(size, specSize);
                default: return size;
            }
        }

        public void Layout(int l, int t, int r, int b)
        {
            bool changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l; Top = t; Right = r; Bottom = b;
            HasBeenLaidOut = true;
            // This stub calls OnLayout every time, where Android calls it only when the bounds
            // changed or a layout was requested.
            OnLayout(changed, l, t, r, b);
            LayoutRequestedFlag = false;
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        public bool IsLayoutRequested => LayoutRequestedFlag;

        public virtual void RequestLayout()
        {
            CheckThread();
            for (View v = this; v != null; v = v.Parent as View) v.LayoutRequestedFlag = true;
            AttachedWindow?.RequestTraversal(true);
        }

        public void ForceLayout() { LayoutRequestedFlag = true; }

        public void Invalidate()
        {
            CheckThread();
            AttachedWindow?.RequestTraversal(false);
        }


        internal void CheckThread()
        {
            if (AttachedWindow != null && !Host.IsUiThread)
                throw new AndroidRuntimeException("Only the original thread that created a view hierarchy can touch its views.");
        }

        public void GetWindowVisibleDisplayFrame(Rect outRect) => Host.VisibleDisplayFrame(outRect);
        internal AndroidHost Host => Context?.Host ?? AndroidHost.Require();

        public void GetLocationInWindow(int[] location)
        {
            int x = 0, y = 0;
            // Only positions and parent scrolling are summed. Android also applies each view's
            // translation, scale and rotation.
            for (View v = this; v != null; v = v.Parent as View)
            {
                x += v.Left; y += v.Top;
                if (v.Parent is View p) { x -= p.ScrollX; y -= p.ScrollY; }
            }
            location[0] = x; location[1] = y;
        }

        public int ScrollX { get; private set; }
        public int ScrollY { get; private set; }
        public virtual void ScrollTo(int x, int y)
        {
            if (x == ScrollX && y == ScrollY) return;
            // Android's scrollTo also calls onScrollChanged, which this stub never does.
            ScrollX = x; ScrollY = y;
            Invalidate();
        }

        // ---------- drawing ----------
        public Drawable Background
        {
            get => background;
            set { background = value; Invalidate(); }
        }
        public virtual void SetBackgroundColor(Color color)
        {
            if (background is ColorDrawable cd) { cd.Color = color; Invalidate(); }
            else Background = new ColorDrawable(color);
        }

        public virtual void Draw(Canvas canvas)
        {
            if (background != null)
            {
                background.SetBounds(0, 0, Width, Height);
                background.Draw(canvas);
            }
            // A view's own ScrollX/ScrollY moves only its children here, through the parent's
            // DrawChild. Unlike Android, OnDraw output is not shifted by it, and no foreground or
            // scrollbars are drawn.
            OnDraw(canvas);
            DispatchDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void DispatchDraw(Canvas canvas) { }
        public void DestroyDrawingCache() { }
        public void ClearAnimation() { }

        // ---------- tree ----------
        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public View FindViewWithTag(Java.Lang.Object tag) => tag == null ? null : FindViewWithTagTraversal(tag);
        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;
        internal virtual View FindViewWithTagTraversal(Java.Lang.Object tag) => tag.Equals(Tag) ? this : null;

        public ViewTreeObserver ViewTreeObserver => AttachedWindow?.Observer ?? (floatingObserver ??= new ViewTreeObserver());

        internal virtual void DispatchAttached(Window window)
        {
            AttachedWindow = window;
            if (floatingObserver != null) { floatingObserver.MergeInto(window.Observer); floatingObserver = null; }
            OnAttachedToWindow();
        }

        internal virtual void DispatchDetached()
        {
            OnDetachedFromWindow();
            AttachedWindow = null;
        }

        protected virtual void OnAttachedToWindow() { }
        protected virtual void OnDetachedFromWindow() { }

        /// <summary>
        /// The action goes to the host at once, even before the view is attached, and the result is
        /// always true. Android holds a detached view's actions until it is attached.
        /// </summary>
        public bool Post(Action action) { Host.Post(action, 0); return true; }

        // ---------- events ----------
        public event EventHandler Click { add { click += value; Clickable = true; } remove { click -= value; } }
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<KeyEventArgs> KeyPress;
        internal bool HasClickHandler => click != null;
        internal bool HasTouchHandler => Touch != null;

        public void SetOnKeyListener(IOnKeyListener l) { keyListener = l; }

        public virtual bool PerformClick()
        {
            if (click == null) return false;
            click(this, EventArgs.Empty);
            return true;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (enabled && Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled) return true;
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            bool clickable = Clickable;
            if (!enabled) return clickable;
            if (!clickable) return false;
            // Android clicks on release only after a press that started on the view and stayed
            // inside it. This stub clicks on any Up event, with no check of a Down or of bounds.
            if (e.ActionMasked == MotionEventActions.Up)
            {
                bool focusTaken = false;
                if (Focusable && FocusableInTouchMode && !IsFocused) focusTaken = RequestFocus();
                if (!focusTaken) PerformClick();
            }
            return true;
        }

        public bool RequestFocus() => RequestFocus(FocusSearchDirection.Down);

        public virtual bool RequestFocus(FocusSearchDirection direction)
        {
            if (!CanTakeFocus || AttachedWindow == null) return false;
            AttachedWindow.SetFocus(this);
            return true;
        }

        /// <summary>
        /// Focus here always needs FocusableInTouchMode, which Android demands only in touch mode;
        /// outside touch mode, Focusable alone is enough there.
        /// </summary>
        internal bool CanTakeFocus => Focusable && FocusableInTouchMode && enabled && visibility == ViewStates.Visible;

        public virtual void ClearFocus()
        {
            if (IsFocused) AttachedWindow.SetFocus(null);
        }

        internal void DispatchFocusChanged(bool gainFocus) => OnFocusChanged(gainFocus, FocusSearchDirection.Down, null);

        protected virtual void OnFocusChanged(bool gainFocus, [GeneratedEnum] FocusSearchDirection direction, Rect previouslyFocusedRect)
        {
            FocusChange?.Invoke(this, new FocusChangeEventArgs(gainFocus));
        }

        public virtual bool DispatchKeyEventPreIme(KeyEvent e) => OnKeyPreIme(e.KeyCode, e);
        public virtual bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (enabled && keyListener != null && keyListener.OnKey(this, e.KeyCode, e)) return true;
            if (enabled && KeyPress != null)
            {
                var args = new KeyEventArgs(true, e.KeyCode, e);
                KeyPress(this, args);
                if (args.Handled) return true;
            }
            return e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
        }

        /// <summary>
        /// Android's defaults press and then click an enabled clickable view on the center or enter
        /// keys. Here both return false and do nothing.
        /// </summary>
        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;
        public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

        public override string ToString() => GetType().Name + (Id != NoId ? "#" + Id.ToString("x") : "");
    }

    public abstract partial class ViewGroup : View, IViewParent
    {
        public partial class LayoutParams : Java.Lang.Object
        {
            public const int FillParent = -1;
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }

        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        IViewParent IViewParent.Parent => Parent;
        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        internal IReadOnlyList<View> Children => children;
        public bool ClipChildren { get; private set; } = true;
        public void SetClipChildren(bool clipChildren) { ClipChildren = clipChildren; Invalidate(); }

        public void AddView(View child) => AddView(child, -1);
        public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());
        public void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);
        public void AddView(View child, int width, int height)
        {
            var lp = GenerateDefaultLayoutParams();
            lp.Width = width; lp.Height = height;
            AddView(child, -1, lp);
        }

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child == null) throw new Java.Lang.IllegalArgumentException("Cannot add a null child view to a ViewGroup");
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.SetLayoutParamsQuietly(@params);
            child.Parent = this;
            // Android throws IndexOutOfBoundsException for an index above the child count; this
            // stub appends instead. It also stores the params as given, whereas Android first
            // converts params that fail checkLayoutParams.
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
            if (AttachedWindow != null) child.DispatchAttached(AttachedWindow);
            RequestLayout();
            Invalidate();
        }

        public void RemoveView(View view)
        {
            int index = children.IndexOf(view);
            if (index >= 0) RemoveViewAt(index);
        }

        public virtual void RemoveViewAt(int index)
        {
            var child = children[index];
            AttachedWindow?.ClearFocusIn(child);
            children.RemoveAt(index);
            if (child.AttachedWindow != null) child.DispatchDetached();
            child.Parent = null;
            RequestLayout();
            Invalidate();
        }

        public void RemoveAllViews() { while (children.Count > 0) RemoveViewAt(children.Count - 1); }


        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        internal virtual LayoutParams NewLayoutParams(int width, int height) => new MarginLayoutParams(width, height);
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => LayoutAttributes.Create(this, attrs);


        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
        internal void SetMeasuredInternal(int w, int h) => SetMeasuredDimension(w, h);

        protected abstract override void OnLayout(bool changed, int l, int t, int r, int b);

        public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
        {
            var mode = MeasureSpec.GetMode(spec);
            int size = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
            if (childDimension >= 0) return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
            if (childDimension == LayoutParams.MatchParent)
                return mode == MeasureSpecMode.Unspecified ? MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified)
                    : MeasureSpec.MakeMeasureSpec(size, mode);
            // Any negative size other than MatchParent is treated as WrapContent here. Android
            // gives such a size an unspecified spec of 0.
            return mode == MeasureSpecMode.Unspecified ? MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified)
                : MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.AtMost);
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            long time = System.Environment.TickCount64;
            foreach (var child in children.ToArray())
                if (child.Visibility == ViewStates.Visible) DrawChild(canvas, child, time);
        }

        protected virtual bool DrawChild(Canvas canvas, View child, long drawingTime)
        {
            canvas.Save();
            canvas.Translate(child.Left - ScrollX, child.Top - ScrollY);
            if (ClipChildren) canvas.ClipRect(0, 0, child.Width, child.Height);
            child.Draw(canvas);
            canvas.Restore();
            return false;
        }

        internal override View FindViewTraversal(int id)
        {
            if (id == Id) return this;
            foreach (var c in children) { var v = c.FindViewTraversal(id); if (v != null) return v; }
            return null;
        }

        internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            if (tag.Equals(Tag)) return this;
            foreach (var c in children) { var v = c.FindViewWithTagTraversal(tag); if (v != null) return v; }
            return null;
        }

        internal override void DispatchAttached(Window window)
        {
            base.DispatchAttached(window);
            foreach (var c in children.ToArray()) if (c.Parent == this) c.DispatchAttached(window);
        }

        internal override void DispatchDetached()
        {
            foreach (var c in children.ToArray()) if (c.AttachedWindow != null) c.DispatchDetached();
            base.DispatchDetached();
        }

        public override bool RequestFocus(FocusSearchDirection direction)
        {
            if (base.RequestFocus(direction)) return true;
            if (Visibility != ViewStates.Visible) return false;
            foreach (var c in children) if (c.RequestFocus(direction)) return true;
            return false;
        }

        View FocusedChild =>
            AttachedWindow?.FocusedView is View f ? children.FirstOrDefault(c => f.IsSelfOrDescendantOf(c)) : null;

        public override bool DispatchKeyEventPreIme(KeyEvent e) =>
            IsFocused ? base.DispatchKeyEventPreIme(e) : FocusedChild?.DispatchKeyEventPreIme(e) ?? false;

        public override bool DispatchKeyEvent(KeyEvent e) =>
            IsFocused ? base.DispatchKeyEvent(e) : FocusedChild?.DispatchKeyEvent(e) ?? false;
    }

    /// <summary>An activity's or a dialog's window: the decor view tree, focus and the tree observer.</summary>
    public partial class Window : Java.Lang.Object
    {
        internal readonly Android.Widget.LinearLayout Decor;
        internal readonly Android.Widget.FrameLayout ContentParent;
        internal readonly ViewTreeObserver Observer = new ViewTreeObserver();
        internal readonly IBinder Token = new Binder();
        internal View FocusedView;
        internal bool LayoutPending = true, DrawPending = true, InLayout;
        internal Canvas LastFrame;
        internal readonly string Title;

        internal Window(Context context, string title)
        {
            Context = context;
            Title = title;
            Decor = new Android.Widget.LinearLayout(context) { Orientation = Android.Widget.Orientation.Vertical };
            ContentParent = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            Decor.AddView(ContentParent, new Android.Widget.LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 1f));
        }

        public Context Context { get; }
        public View DecorView => Decor;
        public View CurrentFocus => FocusedView;
        public WindowManagerFlags Flags { get; private set; }
        internal int LayoutWidth = ViewGroup.LayoutParams.MatchParent, LayoutHeight = ViewGroup.LayoutParams.WrapContent;

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void SetLayout(int width, int height) { LayoutWidth = width; LayoutHeight = height; RequestTraversal(true); }
        public View FindViewById(int id) => Decor.FindViewById(id);

        internal bool IsAttached => Decor.AttachedWindow == this;

        internal void SetContentView(View view, ViewGroup.LayoutParams lp)
        {
            ContentParent.RemoveAllViews();
            ContentParent.AddView(view, lp ?? new Android.Widget.FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        internal void Attach()
        {
            if (IsAttached) return;
            Decor.DispatchAttached(this);
            RequestTraversal(true);
        }

        internal void Detach()
        {
            if (!IsAttached) return;
            SetFocus(null);
            Decor.DispatchDetached();
        }

        internal void RequestTraversal(bool layout)
        {
            if (layout && !InLayout) LayoutPending = true;
            DrawPending = true;
            if (IsAttached) Context.Host.ScheduleTraversal();
        }

        internal void SetFocus(View view)
        {
            if (FocusedView == view) return;
            var old = FocusedView;
            FocusedView = view;
            old?.DispatchFocusChanged(false);
            view?.DispatchFocusChanged(true);
        }

        /// <summary>The focused view is being removed or hidden: it loses focus, and the soft keyboard goes with its editor.</summary>
        internal void ClearFocusIn(View subtree)
        {
            if (FocusedView == null || !FocusedView.IsSelfOrDescendantOf(subtree)) return;
            bool editor = FocusedView is Android.Widget.EditText;
            SetFocus(null);
            if (editor) Context.Host.KeyboardShown = false;
        }

        /// <summary>Measure and lay out (when asked), tell the observers, then draw into a new recording canvas.</summary>
        internal void Traverse(int widthSpec, int heightSpec, int screenWidth, int screenHeight)
        {
            if (!IsAttached) return;
            if (LayoutPending)
            {
                LayoutPending = false;
                InLayout = true;
                try
                {
                    Decor.Measure(widthSpec, heightSpec);
                    Decor.Layout(0, 0, Decor.MeasuredWidth, Decor.MeasuredHeight);
                }
                finally { InLayout = false; }
                Observer.DispatchOnGlobalLayout();
                DrawPending = true;
            }
            if (DrawPending)
            {
                DrawPending = false;
                var canvas = new Canvas(screenWidth, screenHeight);
                Decor.Draw(canvas);
                LastFrame = canvas;
            }
        }
    }

    public partial class LayoutInflater : Java.Lang.Object
    {
        LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }
        /// <summary>
        /// Android returns the context's shared inflater; this stub builds a new one on each call.
        /// </summary>
        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public static LayoutInflater FromContext(Context context) => From(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflater.Inflate(Context, resource, root, attachToRoot);
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7, ImeMaskAction = 255, ImeNull = 0 }

    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    [Flags]
    public enum ShowFlags { Implicit = 1, Forced = 2 }

    /// <summary>The soft keyboard: only its shown/hidden state exists here.</summary>
    public partial class InputMethodManager : Java.Lang.Object
    {
        readonly AndroidHost host;
        internal InputMethodManager(AndroidHost host) { this.host = host; }


        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            // The flags are ignored, and only a focused EditText counts. Android accepts any
            // focused view that reports itself as a text editor.
            if (view == null || !view.IsFocused || !(view is Android.Widget.EditText)) return false;
            host.KeyboardShown = true;
            return true;
        }

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            // Any non-null token hides the keyboard here, and the flags are ignored. Android acts
            // only when the token belongs to the window of the view it is serving.
            if (windowToken == null) return false;
            bool was = host.KeyboardShown;
            host.KeyboardShown = false;
            return was;
        }

    }
}
