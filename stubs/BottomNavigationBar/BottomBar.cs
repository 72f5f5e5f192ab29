// Stand-in for the BottomNavigationBar library used to run the app on this machine: BottomBar, one tab per menu item.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using BottomNavigationBar.Listeners;

namespace BottomNavigationBar.Listeners
{
    public partial interface IOnMenuTabClickListener
    {
        void OnMenuTabSelected(int menuItemId);
        void OnMenuTabReSelected(int menuItemId);
    }
}

namespace BottomNavigationBar
{
    public partial class BottomBar : LinearLayout
    {
        const string PositionKey = "STATE_CURRENT_SELECTED_TAB";
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly List<BottomBarTab> tabs = new List<BottomBarTab>();
        IOnMenuTabClickListener listener;
        int current = -1, restore = -1;
        Color activeTabColor = Color.White, inactiveTabColor = Color.Gray;

        public BottomBar(Context context) : base(context) { }
        public BottomBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>Adds the bar under the activity's content (the window's decor view).</summary>
        public static BottomBar Attach(Activity activity, Bundle savedInstanceState)
        {
            var bar = new BottomBar(activity) { Orientation = Orientation.Horizontal };
            if (savedInstanceState != null) bar.restore = savedInstanceState.GetInt(PositionKey, -1);
            ((ViewGroup)activity.Window.DecorView).AddView(bar, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            return bar;
        }

        public int TextAppearance { get; private set; }
        public bool TabletMode { get; private set; } = true;
        public bool DarkTheme { get; private set; }
        public bool FixedMode { get; private set; }
        public Color ShiftingIconColor { get; private set; }
        public int CurrentTabPosition => current;

        /// <summary>
        /// Unlike the library, where these settings change how the tabs are drawn, this stub only
        /// records them, and nothing in the stub reads TextAppearance, TabletMode, FixedMode or
        /// ShiftingIconColor.
        /// </summary>
        public void SetTextAppearance(int resId) => TextAppearance = resId;
        public void NoTabletGoodness() => TabletMode = false;
        public void UseDarkTheme() { DarkTheme = true; SetBackgroundColor(new Color(33, 33, 33)); }
        public void UseFixedMode() => FixedMode = true;
        public void SetShiftingIconColor(Color color) => ShiftingIconColor = color;
        public void SetActiveTabColor(Color color) { activeTabColor = color; UpdateTabs(); }
        public void SetOnMenuTabClickListener(IOnMenuTabClickListener listener) => this.listener = listener;

        /// <summary>One tab per &lt;item android:id android:title&gt; of Resources/menu/NAME.xml; the selected position
        /// stays (the first tab at first, or the restored one), as in the library; the listener is not called.</summary>
        public void SetItems(int menuRes)
        {
            var res = Context.Resources;
            string name = res.GetResourceEntryName(menuRes);
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "menu", name + ".xml");
            if (!File.Exists(path)) throw new Android.Content.Res.Resources.NotFoundException("Menu file not found: Resources/menu/" + name + ".xml");
            RemoveAllViews();
            tabs.Clear();
            // Unlike the library, which inflates the menu resource and shows each item's icon,
            // this stub reads the XML file from the app's folder and keeps only each item's id and
            // title.
            foreach (var item in XDocument.Load(path).Root.Descendants("item"))
            {
                string idRef = (string)item.Attribute(AndroidNs + "id") ?? "";
                int id = res.GetIdentifier(idRef.Substring(idRef.IndexOf('/') + 1), "id", Context.PackageName);
                string title = (string)item.Attribute(AndroidNs + "title") ?? "";
                if (title.StartsWith("@string/")) title = res.GetString(res.GetIdentifier(title.Substring(8), "string", Context.PackageName));
                var tab = new BottomBarTab(Context, this, tabs.Count, title) { Id = id == 0 ? View.NoId : id };
                tabs.Add(tab);
                AddView(tab, new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f));
            }
            int position = restore >= 0 ? restore : current;
            restore = -1;
            current = tabs.Count == 0 ? -1 : position >= 0 && position < tabs.Count ? position : 0;
            UpdateTabs();
        }

        /// <summary>Selects the tab and tells the listener (OnMenuTabSelected).</summary>
        public void SelectTabAtPosition(int position, bool animate)
        {
            if (position < 0 || position >= tabs.Count) throw new IndexOutOfRangeException("Can't select tab at position " + position + ": the bar has " + tabs.Count + " tabs.");
            current = position;
            UpdateTabs();
            listener?.OnMenuTabSelected(tabs[position].Id);
        }

        public void OnSaveInstanceState(Bundle outState) => outState.PutInt(PositionKey, current);

        internal void OnTabClick(BottomBarTab tab)
        {
            if (tab.Position == current) { listener?.OnMenuTabReSelected(tab.Id); return; }
            SelectTabAtPosition(tab.Position, true);
        }

        void UpdateTabs()
        {
            foreach (var t in tabs)
            {
                t.Selected = t.Position == current;
                t.Title.SetTextColor(t.Selected ? activeTabColor : inactiveTabColor);
            }
        }
    }

    /// <summary>One tab: its id is the menu item's id; a tap selects it.</summary>
    public partial class BottomBarTab : LinearLayout
    {
        internal BottomBarTab(Context context, BottomBar bar, int position, string title) : base(context)
        {
            Orientation = Orientation.Vertical;
            Position = position;
            Title = new TextView(context) { Text = title };
            AddView(Title);
            Click += (s, e) => bar.OnTabClick(this);
        }

        public int Position { get; }
        public TextView Title { get; }
    }
}
