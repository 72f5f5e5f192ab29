// Stand-in for Android (Mono.Android / Support library) used to run the app on this machine: the layout containers.
// Measuring follows Android's rules for sizes and weights; gravity and relative rules are not applied.
using System;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class LinearLayout : ViewGroup
    {
        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { if (source is LayoutParams l) { Weight = l.Weight; Gravity = l.Gravity; } }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }

        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;
        public float WeightSum { get; set; }
        public GravityFlags Gravity { get; private set; } = GravityFlags.Top | GravityFlags.Start;
        public void SetGravity(GravityFlags gravity) { Gravity = gravity; RequestLayout(); }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() =>
            Orientation == Orientation.Vertical ? new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                                                : new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        internal override ViewGroup.LayoutParams NewLayoutParams(int width, int height) => new LayoutParams(width, height);

        static (int main, int cross) Margins(ViewGroup.LayoutParams lp, bool vert) =>
            lp is MarginLayoutParams m ? (vert ? (m.TopMargin + m.BottomMargin, m.LeftMargin + m.RightMargin) : (m.LeftMargin + m.RightMargin, m.TopMargin + m.BottomMargin)) : (0, 0);

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            bool vert = Orientation == Orientation.Vertical;
            int mainSpec = vert ? heightMeasureSpec : widthMeasureSpec, crossSpec = vert ? widthMeasureSpec : heightMeasureSpec;
            int padMain = vert ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight;
            int padCross = vert ? PaddingLeft + PaddingRight : PaddingTop + PaddingBottom;
            var mainMode = MeasureSpec.GetMode(mainSpec);
            int mainSize = MeasureSpec.GetSize(mainSpec);
            var kids = Children.Where(c => c.Visibility != ViewStates.Gone).ToArray();
            var deferred = new bool[kids.Length];
            float totalWeight = 0;
            int used = padMain, maxCross = 0;

            void MeasureKid(View c, int mainChildSpec, int crossChildSpec)
            {
                if (vert) c.Measure(crossChildSpec, mainChildSpec); else c.Measure(mainChildSpec, crossChildSpec);
            }

            for (int i = 0; i < kids.Length; i++)
            {
                var c = kids[i];
                var lp = c.LayoutParameters;
                var (mMain, mCross) = Margins(lp, vert);
                float weight = (lp as LayoutParams)?.Weight ?? 0;
                totalWeight += weight;
                int lpMain = vert ? lp.Height : lp.Width, lpCross = vert ? lp.Width : lp.Height;
                if (weight > 0 && lpMain == 0)
                {
                    if (mainMode == MeasureSpecMode.Exactly) { deferred[i] = true; used += mMain; continue; }
                    lpMain = ViewGroup.LayoutParams.WrapContent;   // no space to share out: measured as wrap_content, as Android does
                }
                // after a weighted child, Android measures as if no space were used: the weights share out the rest
                MeasureKid(c, GetChildMeasureSpec(mainSpec, (totalWeight == 0 ? used : padMain) + mMain, lpMain), GetChildMeasureSpec(crossSpec, padCross + mCross, lpCross));
                used += (vert ? c.MeasuredHeight : c.MeasuredWidth) + mMain;
                maxCross = Math.Max(maxCross, (vert ? c.MeasuredWidth : c.MeasuredHeight) + mCross);
            }

            if (totalWeight > 0 && mainMode != MeasureSpecMode.Unspecified)
            {
                int target = mainMode == MeasureSpecMode.AtMost ? Math.Min(used, mainSize) : mainSize;   // wrap_content shares out only an overflow, as Android does
                int remaining = target - used;
                float weightSum = WeightSum > 0 ? WeightSum : totalWeight;
                for (int i = 0; i < kids.Length; i++)
                {
                    var c = kids[i];
                    var lp = c.LayoutParameters;
                    float weight = (lp as LayoutParams)?.Weight ?? 0;
                    if (weight <= 0) continue;
                    var (mMain, mCross) = Margins(lp, vert);
                    int share = weightSum > 0 ? (int)(remaining * weight / weightSum) : 0;
                    remaining -= share; weightSum -= weight;
                    int childMain = Math.Max(0, deferred[i] ? share : (vert ? c.MeasuredHeight : c.MeasuredWidth) + share);
                    MeasureKid(c, MeasureSpec.MakeMeasureSpec(childMain, MeasureSpecMode.Exactly), GetChildMeasureSpec(crossSpec, padCross + mCross, vert ? lp.Width : lp.Height));
                    maxCross = Math.Max(maxCross, (vert ? c.MeasuredWidth : c.MeasuredHeight) + mCross);
                }
                used = target;
            }

            int mainResult = ResolveSize(Math.Max(used, vert ? SuggestedMinimumHeight : SuggestedMinimumWidth), mainSpec);
            int crossResult = ResolveSize(Math.Max(maxCross + padCross, vert ? SuggestedMinimumWidth : SuggestedMinimumHeight), crossSpec);

            if (MeasureSpec.GetMode(crossSpec) != MeasureSpecMode.Exactly)
            {
                foreach (var c in kids)
                {
                    var lp = c.LayoutParameters;
                    if ((vert ? lp.Width : lp.Height) != ViewGroup.LayoutParams.MatchParent) continue;
                    var (_, mCross) = Margins(lp, vert);
                    MeasureKid(c, MeasureSpec.MakeMeasureSpec(vert ? c.MeasuredHeight : c.MeasuredWidth, MeasureSpecMode.Exactly),
                               MeasureSpec.MakeMeasureSpec(Math.Max(0, crossResult - padCross - mCross), MeasureSpecMode.Exactly));
                }
            }

            SetMeasuredDimension(vert ? crossResult : mainResult, vert ? mainResult : crossResult);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            bool vert = Orientation == Orientation.Vertical;
            int pos = vert ? PaddingTop : PaddingLeft;
            foreach (var c in Children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                var m = c.LayoutParameters as MarginLayoutParams;
                int ml = m?.LeftMargin ?? 0, mt = m?.TopMargin ?? 0, mr = m?.RightMargin ?? 0, mb = m?.BottomMargin ?? 0;
                if (vert)
                {
                    int x = PaddingLeft + ml, y = pos + mt;
                    c.Layout(x, y, x + c.MeasuredWidth, y + c.MeasuredHeight);
                    pos = y + c.MeasuredHeight + mb;
                }
                else
                {
                    int x = pos + ml, y = PaddingTop + mt;
                    c.Layout(x, y, x + c.MeasuredWidth, y + c.MeasuredHeight);
                    pos = x + c.MeasuredWidth + mr;
                }
            }
        }
    }

    public partial class TableLayout : LinearLayout
    {
        public new partial class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams() : base(MatchParent, WrapContent) { }
            /// <summary>
            /// The width is kept as given here, while Android's TableLayout.LayoutParams always
            /// sets the width to match_parent.
            /// </summary>
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float initWeight) : base(width, height, initWeight) { }
        }

        public TableLayout(Context context) : base(context) { }
        public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Here the table is measured as a plain vertical LinearLayout, while Android's TableLayout
        /// lines up the cells of all rows into shared column widths.
        /// </summary>
        internal override void SetDefaults() { base.SetDefaults(); Orientation = Orientation.Vertical; }

        /// <summary>
        /// The body is empty here; in Android, a stretchable column grows to take the row's spare
        /// width.
        /// </summary>
        public void SetColumnStretchable(int columnIndex, bool isStretchable) { }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        internal override ViewGroup.LayoutParams NewLayoutParams(int width, int height) => new LayoutParams(width, height);
    }

    public partial class TableRow : LinearLayout
    {
        public new partial class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams() : base(MatchParent, WrapContent) { }
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float initWeight) : base(width, height, initWeight) { }
        }

        /// <summary>
        /// In Android, TableRow takes its cells' widths from the table's columns; here it measures
        /// them as a plain horizontal LinearLayout.
        /// </summary>
        public TableRow(Context context) : base(context) { Orientation = Orientation.Horizontal; }
        public TableRow(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = Orientation.Horizontal; }
        protected TableRow(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Orientation = Orientation.Horizontal; }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        internal override ViewGroup.LayoutParams NewLayoutParams(int width, int height) => new LayoutParams(width, height);
    }

    public partial class FrameLayout : ViewGroup
    {
        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }

        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        internal override ViewGroup.LayoutParams NewLayoutParams(int width, int height) => new LayoutParams(width, height);

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) => FrameMeasure.Measure(this, widthMeasureSpec, heightMeasureSpec, false);
        protected override void OnLayout(bool changed, int l, int t, int r, int b) => FrameMeasure.Layout(this);

    }

    /// <summary>Children stacked on top of each other (FrameLayout's rules), shared by the frame-like containers.</summary>
    internal static class FrameMeasure
    {
        public static (int w, int h) MeasureChildren(ViewGroup g, int widthSpec, int heightSpec, bool unboundedHeight)
        {
            int maxW = 0, maxH = 0;
            int hSpec = unboundedHeight ? View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified) : heightSpec;
            var kids = g.Children.Where(c => c.Visibility != ViewStates.Gone).ToArray();
            foreach (var c in kids)
            {
                var lp = c.LayoutParameters;
                var m = lp as ViewGroup.MarginLayoutParams;
                int mh = (m?.LeftMargin ?? 0) + (m?.RightMargin ?? 0), mv = (m?.TopMargin ?? 0) + (m?.BottomMargin ?? 0);
                c.Measure(ViewGroup.GetChildMeasureSpec(widthSpec, g.PaddingLeft + g.PaddingRight + mh, lp.Width),
                          ViewGroup.GetChildMeasureSpec(hSpec, g.PaddingTop + g.PaddingBottom + mv, unboundedHeight ? ViewGroup.LayoutParams.WrapContent : lp.Height));
                maxW = Math.Max(maxW, c.MeasuredWidth + mh);
                maxH = Math.Max(maxH, c.MeasuredHeight + mv);
            }
            int w = View.ResolveSize(maxW + g.PaddingLeft + g.PaddingRight, widthSpec);
            int h = View.ResolveSize(maxH + g.PaddingTop + g.PaddingBottom, heightSpec);
            foreach (var c in kids)
            {
                var lp = c.LayoutParameters;
                if (lp.Width != ViewGroup.LayoutParams.MatchParent && (lp.Height != ViewGroup.LayoutParams.MatchParent || unboundedHeight)) continue;
                var m = lp as ViewGroup.MarginLayoutParams;
                int mh = (m?.LeftMargin ?? 0) + (m?.RightMargin ?? 0), mv = (m?.TopMargin ?? 0) + (m?.BottomMargin ?? 0);
                int cw = lp.Width == ViewGroup.LayoutParams.MatchParent ? Math.Max(0, w - g.PaddingLeft - g.PaddingRight - mh) : c.MeasuredWidth;
                int ch = lp.Height == ViewGroup.LayoutParams.MatchParent && !unboundedHeight ? Math.Max(0, h - g.PaddingTop - g.PaddingBottom - mv) : c.MeasuredHeight;
                c.Measure(View.MeasureSpec.MakeMeasureSpec(cw, MeasureSpecMode.Exactly), unboundedHeight ? hSpec : View.MeasureSpec.MakeMeasureSpec(ch, MeasureSpecMode.Exactly));
            }
            return (w, h);
        }

        public static void Measure(ViewGroup g, int widthSpec, int heightSpec, bool unboundedHeight)
        {
            var (w, h) = MeasureChildren(g, widthSpec, heightSpec, unboundedHeight);
            g.SetMeasuredInternal(w, h);
        }

        public static void Layout(ViewGroup g)
        {
            foreach (var c in g.Children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                var m = c.LayoutParameters as ViewGroup.MarginLayoutParams;
                int x = g.PaddingLeft + (m?.LeftMargin ?? 0), y = g.PaddingTop + (m?.TopMargin ?? 0);
                c.Layout(x, y, x + c.MeasuredWidth, y + c.MeasuredHeight);
            }
        }
    }

    public partial class RelativeLayout : ViewGroup
    {
        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
        }

        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        internal override ViewGroup.LayoutParams NewLayoutParams(int width, int height) => new LayoutParams(width, height);
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) => FrameMeasure.Measure(this, widthMeasureSpec, heightMeasureSpec, false);
        protected override void OnLayout(bool changed, int l, int t, int r, int b) => FrameMeasure.Layout(this);
    }

    public partial class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) => FrameMeasure.Measure(this, widthMeasureSpec, heightMeasureSpec, true);

        float downY;
        int downScroll;

        /// <summary>A vertical drag scrolls the content (the finger moving up shows what is below).</summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (ev.ActionMasked == MotionEventActions.Down) { downY = ev.GetY(); downScroll = ScrollY; }
            // The threshold is a fixed 20 px here, while Android uses the device's touch slop from
            // ViewConfiguration.
            return ev.ActionMasked == MotionEventActions.Move && Math.Abs(ev.GetY() - downY) > 20 && CanScroll(downY - ev.GetY());
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (ChildCount == 0) return false;
            if (e.ActionMasked == MotionEventActions.Down) { downY = e.GetY(); downScroll = ScrollY; }
            // The content only follows the finger here; Android's ScrollView also keeps scrolling
            // with a fling after the finger lifts, which this stub does not do.
            if (e.ActionMasked == MotionEventActions.Move) ScrollTo(0, downScroll + (int)(downY - e.GetY()));
            return true;
        }

        bool CanScroll(float dy) => ChildCount > 0 && (dy > 0 ? ScrollY < GetChildAt(0).Height - Height : ScrollY > 0);

        /// <summary>Scrolls the content, kept within its height.</summary>
        public override void ScrollTo(int x, int y)
        {
            int max = ChildCount == 0 ? 0 : Math.Max(0, GetChildAt(0).Height - (Height - PaddingTop - PaddingBottom));
            base.ScrollTo(0, Math.Max(0, Math.Min(y, max)));
        }
    }
}

namespace Android.Support.V4.Widget
{
    /// <summary>Pull to refresh: a downward swipe of more than 150 px raises Refresh and shows the spinner (Refreshing).</summary>
    public partial class SwipeRefreshLayout : ViewGroup
    {
        float downY;
        bool dragging;

        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler Refresh;
        /// <summary>
        /// This is a plain flag that draws nothing; in the support library, setting it starts or
        /// stops the spinner.
        /// </summary>
        public bool Refreshing { get; set; }

        protected override LayoutParams GenerateDefaultLayoutParams() => new MarginLayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) => Android.Widget.FrameMeasure.Measure(this, widthMeasureSpec, heightMeasureSpec, false);
        protected override void OnLayout(bool changed, int l, int t, int r, int b) => Android.Widget.FrameMeasure.Layout(this);

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (!Enabled || Refreshing) return false;
            switch (ev.ActionMasked)
            {
                case MotionEventActions.Down: downY = ev.GetY(); dragging = false; break;
                // Any downward drag past 20 px is taken here, even when the content could still
                // scroll up; the support library only starts a pull when its child cannot scroll
                // up.
                case MotionEventActions.Move: if (ev.GetY() - downY > 20) dragging = true; break;
            }
            return dragging;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Up && dragging)
            {
                dragging = false;
                // The support library's default trigger distance is 64 dp, scaled by screen
                // density, and its spinner follows the finger; here the threshold is a fixed 150
                // px and nothing moves during the drag.
                if (e.GetY() - downY > 150)
                {
                    Refreshing = true;
                    Refresh?.Invoke(this, EventArgs.Empty);
                }
            }
            return true;
        }
    }
}

namespace Android.Support.V4.View
{
    using System.Collections.Generic;
    using View = Android.Views.View;

    /// <summary>The adapter's pages side by side, each as wide as the pager, the current one in view (scrolled to);
    /// a sideways swipe of more than 80 px moves to the next or the previous page.</summary>
    public partial class ViewPager : ViewGroup
    {
        public partial class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        readonly List<Java.Lang.Object> items = new List<Java.Lang.Object>();
        PagerAdapter adapter;
        int current;
        float downX, downY;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                items.Clear();
                adapter = value;
                current = 0;
                // All pages are created at once here; Android's ViewPager creates only the current
                // page and its neighbours within the offscreen limit, one on each side by default,
                // and destroys the rest through the adapter.
                for (int i = 0; i < (adapter?.Count ?? 0); i++) items.Add(adapter.InstantiateItem(this, i));
                RequestLayout();
            }
        }

        public int CurrentItem
        {
            get => current;
            set
            {
                int item = Math.Max(0, Math.Min(value, items.Count - 1));
                if (item == current) return;
                current = item;
                // The page changes at once here; Android's ViewPager animates the change with a
                // smooth scroll once it has been laid out.
                ScrollTo(current * Width, 0);
                PageSelected?.Invoke(this, new PageSelectedEventArgs(current));
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int w = MeasureSpec.GetSize(widthMeasureSpec), h = MeasureSpec.GetSize(heightMeasureSpec);
            SetMeasuredDimension(w, h);
            foreach (var c in Children.Where(c => c.Visibility != ViewStates.Gone))
                c.Measure(MeasureSpec.MakeMeasureSpec(w, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(h, MeasureSpecMode.Exactly));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int w = r - l;
            foreach (var c in Children.Where(c => c.Visibility != ViewStates.Gone))
            {
                int page = items.FindIndex(o => adapter.IsViewFromObject(c, o));
                if (page >= 0) c.Layout(page * w, 0, (page + 1) * w, b - t);
            }
            ScrollTo(current * w, 0);
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (ev.ActionMasked == MotionEventActions.Down) { downX = ev.GetX(); downY = ev.GetY(); }
            float dx = Math.Abs(ev.GetX() - downX);
            return ev.ActionMasked == MotionEventActions.Move && dx > 20 && dx > Math.Abs(ev.GetY() - downY);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Down) { downX = e.GetX(); downY = e.GetY(); }
            // Android's ViewPager moves the pages with the finger during a drag and picks the
            // target page by fling speed and drag distance relative to the page width; here
            // nothing moves until release, and only the fixed 80 px counts.
            if (e.ActionMasked == MotionEventActions.Up && Math.Abs(e.GetX() - downX) > 80)
                CurrentItem = current + (e.GetX() < downX ? 1 : -1);
            return true;
        }
    }

    /// <summary>The pages of a ViewPager: how many, and the object that stands for each (its view, or what owns it).</summary>
    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
        public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);
    }
}
