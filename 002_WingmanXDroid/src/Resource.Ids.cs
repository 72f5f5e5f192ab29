#pragma warning disable 1591

// The part of the generated Resource class that aapt would write from Resources/ (layouts, menus, values, xml).
// There is no Xamarin build step here: these values play R's part, and the host maps them to the resource files by name.
// App values sit after the library ones that Resource.Designer.cs assigns in each type block.

namespace WingmanX.Droid {

    public partial class Resource {

        public partial class Drawable
        {
            // aapt resource value: 0x7F070100
            public const int bg_timecodeblock = 2131165440;

            // aapt resource value: 0x7F070101
            public const int bg_timecodeblock_recording = 2131165441;

            // aapt resource value: 0x7F070102
            public const int btn_rec_fat = 2131165442;

            // aapt resource value: 0x7F070103
            public const int btn_rec_red = 2131165443;

            // aapt resource value: 0x7F070104
            public const int circle_btn = 2131165444;

            // aapt resource value: 0x7F070105
            public const int connection_green = 2131165445;

            // aapt resource value: 0x7F070106
            public const int connection_red = 2131165446;

            // aapt resource value: 0x7F070107
            public const int connection_red_bg = 2131165447;

            // aapt resource value: 0x7F070108
            public const int connection_yellow = 2131165448;

            // aapt resource value: 0x7F070109
            public const int play_off = 2131165449;

            // aapt resource value: 0x7F07010A
            public const int play_on = 2131165450;

            // aapt resource value: 0x7F07010B
            public const int recordfalsetake_btn = 2131165451;

            // aapt resource value: 0x7F07010C
            public const int searching = 2131165452;

            // aapt resource value: 0x7F07010D
            public const int stop_off = 2131165453;

            // aapt resource value: 0x7F07010E
            public const int stop_on = 2131165454;

            /// <summary>
            /// Private so these classes only hold constants. Each value is 0x7F (app package), then
            /// a type byte, then a 16-bit entry index. Example: 0x7F000000 + 0x070000 + 0x100 =
            /// 2130706432 + 458752 + 256 = 2131165440. The decimal must match its hex comment, and
            /// no two entries in a type may share an index.
            /// </summary>
            private Drawable()
            {
            }
        }

        public partial class Id
        {
            // aapt resource value: 0x7F080100
            public const int about_app_info = 2131230976;

            // aapt resource value: 0x7F080101
            public const int about_external_resources = 2131230977;

            // aapt resource value: 0x7F080102
            public const int background = 2131230978;

            // aapt resource value: 0x7F080103
            public const int circle_button = 2131230979;

            // aapt resource value: 0x7F080104
            public const int connection_button = 2131230980;

            // aapt resource value: 0x7F080105
            public const int content_frame = 2131230981;

            // aapt resource value: 0x7F080106
            public const int current_file_name = 2131230982;

            // aapt resource value: 0x7F080107
            public const int current_label = 2131230983;

            // aapt resource value: 0x7F080108
            public const int current_notes_field = 2131230984;

            // aapt resource value: 0x7F080109
            public const int current_notes_label = 2131230985;

            // aapt resource value: 0x7F08010A
            public const int current_scene_field = 2131230986;

            // aapt resource value: 0x7F08010B
            public const int current_scene_label = 2131230987;

            // aapt resource value: 0x7F08010C
            public const int current_take_field = 2131230988;

            // aapt resource value: 0x7F08010D
            public const int current_take_label = 2131230989;

            // aapt resource value: 0x7F08010E
            public const int device_list_item_button = 2131230990;

            // aapt resource value: 0x7F08010F
            public const int device_list_item_label = 2131230991;

            // aapt resource value: 0x7F080110
            public const int device_listview = 2131230992;

            // aapt resource value: 0x7F080111
            public const int false_button = 2131230993;

            // aapt resource value: 0x7F080112
            public const int file_time_label = 2131230994;

            // aapt resource value: 0x7F080113
            public const int frame_rate_label = 2131230995;

            // aapt resource value: 0x7F080114
            public const int menu_about = 2131230996;

            // aapt resource value: 0x7F080115
            public const int menu_meter_mixer = 2131230997;

            // aapt resource value: 0x7F080116
            public const int menu_sound_reports = 2131230998;

            // aapt resource value: 0x7F080117
            public const int menu_take_list = 2131230999;

            // aapt resource value: 0x7F080118
            public const int metersBlock = 2131231000;

            // aapt resource value: 0x7F080119
            public const int next_label = 2131231001;

            // aapt resource value: 0x7F08011A
            public const int next_notes_field = 2131231002;

            // aapt resource value: 0x7F08011B
            public const int next_notes_label = 2131231003;

            // aapt resource value: 0x7F08011C
            public const int next_scene_field = 2131231004;

            // aapt resource value: 0x7F08011D
            public const int next_scene_label = 2131231005;

            // aapt resource value: 0x7F08011E
            public const int next_take_field = 2131231006;

            // aapt resource value: 0x7F08011F
            public const int next_take_label = 2131231007;

            // aapt resource value: 0x7F080120
            public const int record_button = 2131231008;

            // aapt resource value: 0x7F080121
            public const int remote_password_password_et = 2131231009;

            // aapt resource value: 0x7F080122
            public const int remote_password_prompt_tv = 2131231010;

            // aapt resource value: 0x7F080123
            public const int remote_password_remember_sw = 2131231011;

            // aapt resource value: 0x7F080124
            public const int sound_report_button = 2131231012;

            // aapt resource value: 0x7F080125
            public const int sound_report_table = 2131231013;

            // aapt resource value: 0x7F080126
            public const int stop_button = 2131231014;

            // aapt resource value: 0x7F080127
            public const int take_entry_table = 2131231015;

            // aapt resource value: 0x7F080128
            public const int take_list_refresher = 2131231016;

            // aapt resource value: 0x7F080129
            public const int take_list_table = 2131231017;

            // aapt resource value: 0x7F08012A
            public const int takelist_container_fragment = 2131231018;

            // aapt resource value: 0x7F08012B
            public const int time_code_label = 2131231019;

            // aapt resource value: 0x7F08012C
            public const int timecodeBlockLayout = 2131231020;

            // aapt resource value: 0x7F08012D
            public const int transport_page_container = 2131231021;

            // aapt resource value: 0x7F08012E
            public const int transport_meter_pager = 2131231022;

            // aapt resource value: 0x7F08012F
            public const int meters_page = 2131231023;

            /// <summary>
            /// Id type byte is 0x08, and entries run without gaps from 0x100 to 0x12F. A new id
            /// takes 0x7F080130 = 2131231024. The remote_password ids are looked up by
            /// RemotePasswordDialog with FindViewById, so renaming or renumbering them breaks that
            /// lookup.
            /// </summary>
            private Id()
            {
            }
        }

        public partial class Layout
        {
            // aapt resource value: 0x7F0A0100
            public const int MainLayout = 2131362048;

            // aapt resource value: 0x7F0A0101
            public const int about_fragment = 2131362049;

            // aapt resource value: 0x7F0A0102
            public const int device_list_content = 2131362050;

            // aapt resource value: 0x7F0A0103
            public const int device_list_item = 2131362051;

            // aapt resource value: 0x7F0A0104
            public const int fragment_sound_reports = 2131362052;

            // aapt resource value: 0x7F0A0105
            public const int fragment_transport = 2131362053;

            // aapt resource value: 0x7F0A0106
            public const int remote_password_content = 2131362054;

            // aapt resource value: 0x7F0A0107
            public const int take_entry_fragment = 2131362055;

            // aapt resource value: 0x7F0A0108
            public const int take_list_container_fragment = 2131362056;

            // aapt resource value: 0x7F0A0109
            public const int take_list_fragment = 2131362057;

            // aapt resource value: 0x7F0A010A
            public const int transport_meter_scroller_fragment = 2131362058;

            // aapt resource value: 0x7F0A010B
            public const int transport_take_fields = 2131362059;

            /// <summary>
            /// Layout type byte is 0x0A, and entries start at 0x100 (2131362048).
            /// remote_password_content is the view RemotePasswordDialog inflates.
            /// </summary>
            private Layout()
            {
            }
        }

        public partial class Menu
        {
            // aapt resource value: 0x7F0B0000
            public const int bottombar_menu_items = 2131427328;

            // aapt resource value: 0x7F0B0001
            public const int bottombar_menu_items_minus_report = 2131427329;

            /// <summary>
            /// Menu type byte is 0x0B, and indices here start at 0. Example: 0x7F0B0001 =
            /// 2131427328 + 1 = 2131427329.
            /// </summary>
            private Menu()
            {
            }
        }

        public partial class Style
        {
            // aapt resource value: 0x7F0E0200
            public const int Bottom_Tabs_Text = 2131624448;

            // aapt resource value: 0x7F0E0201
            public const int Theme_EasyConnect_FullScreenDialog = 2131624449;

            // aapt resource value: 0x7F0E0202
            public const int WingmanTheme = 2131624450;

            /// <summary>
            /// Style type byte is 0x0E, and entries start at 0x200. Example: 2130706432 + 917504 +
            /// 512 = 2131624448. Theme_EasyConnect_FullScreenDialog is the theme passed to the
            /// RemotePasswordDialog base constructor.
            /// </summary>
            private Style()
            {
            }
        }

        public partial class Xml
        {
            // aapt resource value: 0x7F100000
            public const int file_paths = 2131755008;

            /// <summary>
            /// Xml type byte is 0x10, so 0x7F100000 = 2130706432 + 1048576 = 2131755008.
            /// </summary>
            private Xml()
            {
            }
        }

        public partial class Styleable
        {
            /// <summary>
            /// Every styleable array here is empty, so indexing any of them throws
            /// IndexOutOfRangeException. Code must not expect attribute index constants to line up
            /// with these arrays.
            /// </summary>
            public static int[] ActionBar = new int[0];

            public static int[] ActionBarLayout = new int[0];

            public static int[] ActionMenuItemView = new int[0];

            public static int[] ActionMenuView = new int[0];

            public static int[] ActionMode = new int[0];

            public static int[] ActivityChooserView = new int[0];

            public static int[] AlertDialog = new int[0];

            public static int[] AppBarLayout = new int[0];

            public static int[] AppBarLayoutStates = new int[0];

            public static int[] AppBarLayout_Layout = new int[0];

            public static int[] AppCompatImageView = new int[0];

            public static int[] AppCompatSeekBar = new int[0];

            public static int[] AppCompatTextHelper = new int[0];

            public static int[] AppCompatTextView = new int[0];

            public static int[] AppCompatTheme = new int[0];

            public static int[] BottomSheetBehavior_Layout = new int[0];

            public static int[] ButtonBarLayout = new int[0];

            public static int[] CollapsingToolbarLayout = new int[0];

            public static int[] CollapsingToolbarLayout_Layout = new int[0];

            public static int[] ColorStateListItem = new int[0];

            public static int[] CompoundButton = new int[0];

            public static int[] CoordinatorLayout = new int[0];

            public static int[] CoordinatorLayout_Layout = new int[0];

            public static int[] DesignTheme = new int[0];

            public static int[] DrawerArrowToggle = new int[0];

            public static int[] FloatingActionButton = new int[0];

            public static int[] FloatingActionButton_Behavior_Layout = new int[0];

            public static int[] ForegroundLinearLayout = new int[0];

            public static int[] LinearLayoutCompat = new int[0];

            public static int[] LinearLayoutCompat_Layout = new int[0];

            public static int[] ListPopupWindow = new int[0];

            public static int[] MenuGroup = new int[0];

            public static int[] MenuItem = new int[0];

            public static int[] MenuView = new int[0];

            public static int[] NavigationView = new int[0];

            public static int[] PopupWindow = new int[0];

            public static int[] PopupWindowBackgroundState = new int[0];

            public static int[] RecyclerView = new int[0];

            public static int[] ScrimInsetsFrameLayout = new int[0];

            public static int[] ScrollingViewBehavior_Layout = new int[0];

            public static int[] SearchView = new int[0];

            public static int[] SnackbarLayout = new int[0];

            public static int[] Spinner = new int[0];

            public static int[] SwitchCompat = new int[0];

            public static int[] TabItem = new int[0];

            public static int[] TabLayout = new int[0];

            public static int[] TextAppearance = new int[0];

            public static int[] TextInputLayout = new int[0];

            public static int[] Toolbar = new int[0];

            public static int[] View = new int[0];

            public static int[] ViewBackgroundHelper = new int[0];

            public static int[] ViewStubCompat = new int[0];

            /// <summary>
            /// Private constructor; Styleable holds only the static arrays above.
            /// </summary>
            private Styleable()
            {
            }
        }
    }
}
#pragma warning restore 1591
