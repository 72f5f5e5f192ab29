// Stand-in for the BottomNavigationBar library used to run the app on this machine: its generated Resource (R) fields.
// Resource.Designer.cs of the app assigns every field at start-up, as Xamarin does for library resources.
#pragma warning disable 1591

namespace BottomNavigationBar
{
    public partial class Resource
    {
        public partial class Animation
        {
            /// <summary>
            /// Unlike the library's generated class, whose fields carry resource ids from the
            /// start, these fields have no initializer, so they read 0 (the int[] fields null)
            /// until something assigns them.
            /// </summary>
            public static int abc_fade_in, abc_fade_out, abc_grow_fade_in_from_bottom, abc_popup_enter, abc_popup_exit, abc_shrink_fade_out_from_bottom, abc_slide_in_bottom, abc_slide_in_top;
            public static int abc_slide_out_bottom, abc_slide_out_top, design_bottom_sheet_slide_in, design_bottom_sheet_slide_out, design_snackbar_in, design_snackbar_out;
        }

        public partial class Attribute
        {
            public static int actionBarDivider, actionBarItemBackground, actionBarPopupTheme, actionBarSize, actionBarSplitStyle, actionBarStyle, actionBarTabBarStyle, actionBarTabStyle;
            public static int actionBarTabTextStyle, actionBarTheme, actionBarWidgetTheme, actionButtonStyle, actionDropDownStyle, actionLayout, actionMenuTextAppearance, actionMenuTextColor;
            public static int actionModeBackground, actionModeCloseButtonStyle, actionModeCloseDrawable, actionModeCopyDrawable, actionModeCutDrawable, actionModeFindDrawable, actionModePasteDrawable;
            public static int actionModePopupWindowStyle, actionModeSelectAllDrawable, actionModeShareDrawable, actionModeSplitBackground, actionModeStyle, actionModeWebSearchDrawable;
            public static int actionOverflowButtonStyle, actionOverflowMenuStyle, actionProviderClass, actionViewClass, activityChooserViewStyle, alertDialogButtonGroupStyle, alertDialogCenterButtons;
            public static int alertDialogStyle, alertDialogTheme, allowStacking, alpha, arrowHeadLength, arrowShaftLength, autoCompleteTextViewStyle, background, backgroundSplit, backgroundStacked;
            public static int backgroundTint, backgroundTintMode, barLength, behavior_autoHide, behavior_hideable, behavior_overlapTop, behavior_peekHeight, behavior_skipCollapsed, borderWidth;
            public static int borderlessButtonStyle, bottomSheetDialogTheme, bottomSheetStyle, buttonBarButtonStyle, buttonBarNegativeButtonStyle, buttonBarNeutralButtonStyle, buttonBarPositiveButtonStyle;
            public static int buttonBarStyle, buttonGravity, buttonPanelSideLayout, buttonStyle, buttonStyleSmall, buttonTint, buttonTintMode, checkboxStyle, checkedTextViewStyle, closeIcon;
            public static int closeItemLayout, collapseContentDescription, collapseIcon, collapsedTitleGravity, collapsedTitleTextAppearance, color, colorAccent, colorBackgroundFloating;
            public static int colorButtonNormal, colorControlActivated, colorControlHighlight, colorControlNormal, colorPrimary, colorPrimaryDark, colorSwitchThumbNormal, commitIcon;
            public static int contentInsetEnd, contentInsetEndWithActions, contentInsetLeft, contentInsetRight, contentInsetStart, contentInsetStartWithNavigation, contentScrim, controlBackground;
            public static int counterEnabled, counterMaxLength, counterOverflowTextAppearance, counterTextAppearance, customNavigationLayout, defaultQueryHint, dialogPreferredPadding;
            public static int dialogTheme, displayOptions, divider, dividerHorizontal, dividerPadding, dividerVertical, drawableSize, drawerArrowStyle, dropDownListViewStyle, dropdownListPreferredItemHeight;
            public static int editTextBackground, editTextColor, editTextStyle, elevation, errorEnabled, errorTextAppearance, expandActivityOverflowButtonDrawable, expanded, expandedTitleGravity;
            public static int expandedTitleMargin, expandedTitleMarginBottom, expandedTitleMarginEnd, expandedTitleMarginStart, expandedTitleMarginTop, expandedTitleTextAppearance, fabSize;
            public static int foregroundInsidePadding, gapBetweenBars, goIcon, headerLayout, height, hideOnContentScroll, hintAnimationEnabled, hintEnabled, hintTextAppearance, homeAsUpIndicator;
            public static int homeLayout, icon, iconifiedByDefault, imageButtonStyle, indeterminateProgressStyle, initialActivityCount, insetForeground, isLightTheme, itemBackground;
            public static int itemIconTint, itemPadding, itemTextAppearance, itemTextColor, keylines, layout, layoutManager, layout_anchor, layout_anchorGravity, layout_behavior, layout_collapseMode;
            public static int layout_collapseParallaxMultiplier, layout_dodgeInsetEdges, layout_insetEdge, layout_keyline, layout_scrollFlags, layout_scrollInterpolator, listChoiceBackgroundIndicator;
            public static int listDividerAlertDialog, listItemLayout, listLayout, listMenuViewStyle, listPopupWindowStyle, listPreferredItemHeight, listPreferredItemHeightLarge, listPreferredItemHeightSmall;
            public static int listPreferredItemPaddingLeft, listPreferredItemPaddingRight, logo, logoDescription, maxActionInlineWidth, maxButtonHeight, measureWithLargestChild, menu;
            public static int multiChoiceItemLayout, navigationContentDescription, navigationIcon, navigationMode, overlapAnchor, paddingEnd, paddingStart, panelBackground, panelMenuListTheme;
            public static int panelMenuListWidth, passwordToggleContentDescription, passwordToggleDrawable, passwordToggleEnabled, passwordToggleTint, passwordToggleTintMode, popupMenuStyle;
            public static int popupTheme, popupWindowStyle, preserveIconSpacing, pressedTranslationZ, progressBarPadding, progressBarStyle, queryBackground, queryHint, radioButtonStyle;
            public static int ratingBarStyle, ratingBarStyleIndicator, ratingBarStyleSmall, reverseLayout, rippleColor, scrimAnimationDuration, scrimVisibleHeightTrigger, searchHintIcon;
            public static int searchIcon, searchViewStyle, seekBarStyle, selectableItemBackground, selectableItemBackgroundBorderless, showAsAction, showDividers, showText, singleChoiceItemLayout;
            public static int spanCount, spinBars, spinnerDropDownItemStyle, spinnerStyle, splitTrack, srcCompat, stackFromEnd, state_above_anchor, state_collapsed, state_collapsible;
            public static int statusBarBackground, statusBarScrim, subMenuArrow, submitBackground, subtitle, subtitleTextAppearance, subtitleTextColor, subtitleTextStyle, suggestionRowLayout;
            public static int switchMinWidth, switchPadding, switchStyle, switchTextAppearance, tabBackground, tabContentStart, tabGravity, tabIndicatorColor, tabIndicatorHeight, tabMaxWidth;
            public static int tabMinWidth, tabMode, tabPadding, tabPaddingBottom, tabPaddingEnd, tabPaddingStart, tabPaddingTop, tabSelectedTextColor, tabTextAppearance, tabTextColor;
            public static int textAllCaps, textAppearanceLargePopupMenu, textAppearanceListItem, textAppearanceListItemSmall, textAppearancePopupMenuHeader, textAppearanceSearchResultSubtitle;
            public static int textAppearanceSearchResultTitle, textAppearanceSmallPopupMenu, textColorAlertDialogListItem, textColorError, textColorSearchUrl, theme, thickness, thumbTextPadding;
            public static int thumbTint, thumbTintMode, tickMark, tickMarkTint, tickMarkTintMode, title, titleEnabled, titleMargin, titleMarginBottom, titleMarginEnd, titleMarginStart;
            public static int titleMarginTop, titleMargins, titleTextAppearance, titleTextColor, titleTextStyle, toolbarId, toolbarNavigationButtonStyle, toolbarStyle, track, trackTint;
            public static int trackTintMode, useCompatPadding, voiceIcon, windowActionBar, windowActionBarOverlay, windowActionModeOverlay, windowFixedHeightMajor, windowFixedHeightMinor;
            public static int windowFixedWidthMajor, windowFixedWidthMinor, windowMinWidthMajor, windowMinWidthMinor, windowNoTitle;
        }

        public partial class Boolean
        {
            public static int abc_action_bar_embed_tabs, abc_allow_stacked_button_bar, abc_config_actionMenuItemAllCaps, abc_config_closeDialogWhenTouchOutside, abc_config_showMenuShortcutsWhenKeyboardPresent;
            public static int bb_bottom_bar_is_tablet_mode;
        }

        public partial class Color
        {
            public static int abc_background_cache_hint_selector_material_dark, abc_background_cache_hint_selector_material_light, abc_btn_colored_borderless_text_material, abc_color_highlight_material;
            public static int abc_input_method_navigation_guard, abc_primary_text_disable_only_material_dark, abc_primary_text_disable_only_material_light, abc_primary_text_material_dark;
            public static int abc_primary_text_material_light, abc_search_url_text, abc_search_url_text_normal, abc_search_url_text_pressed, abc_search_url_text_selected, abc_secondary_text_material_dark;
            public static int abc_secondary_text_material_light, abc_tint_btn_checkable, abc_tint_default, abc_tint_edittext, abc_tint_seek_thumb, abc_tint_spinner, abc_tint_switch_track;
            public static int accent_material_dark, accent_material_light, background_floating_material_dark, background_floating_material_light, background_material_dark, background_material_light;
            public static int bb_darkBackgroundColor, bb_darkInActiveBottomBarItemColor, bb_inActiveBottomBarItemColor, bb_tabletRightBorderDark, bright_foreground_disabled_material_dark;
            public static int bright_foreground_disabled_material_light, bright_foreground_inverse_material_dark, bright_foreground_inverse_material_light, bright_foreground_material_dark;
            public static int bright_foreground_material_light, button_material_dark, button_material_light, design_error, design_fab_shadow_end_color, design_fab_shadow_mid_color, design_fab_shadow_start_color;
            public static int design_fab_stroke_end_inner_color, design_fab_stroke_end_outer_color, design_fab_stroke_top_inner_color, design_fab_stroke_top_outer_color, design_snackbar_background_color;
            public static int design_tint_password_toggle, dim_foreground_disabled_material_dark, dim_foreground_disabled_material_light, dim_foreground_material_dark, dim_foreground_material_light;
            public static int foreground_material_dark, foreground_material_light, highlighted_text_material_dark, highlighted_text_material_light, material_blue_grey_800, material_blue_grey_900;
            public static int material_blue_grey_950, material_deep_teal_200, material_deep_teal_500, material_grey_100, material_grey_300, material_grey_50, material_grey_600, material_grey_800;
            public static int material_grey_850, material_grey_900, primary_dark_material_dark, primary_dark_material_light, primary_material_dark, primary_material_light, primary_text_default_material_dark;
            public static int primary_text_default_material_light, primary_text_disabled_material_dark, primary_text_disabled_material_light, ripple_material_dark, ripple_material_light;
            public static int secondary_text_default_material_dark, secondary_text_default_material_light, secondary_text_disabled_material_dark, secondary_text_disabled_material_light;
            public static int switch_thumb_disabled_material_dark, switch_thumb_disabled_material_light, switch_thumb_material_dark, switch_thumb_material_light, switch_thumb_normal_material_dark;
            public static int switch_thumb_normal_material_light;
        }

        public partial class Dimension
        {
            public static int abc_action_bar_content_inset_material, abc_action_bar_content_inset_with_nav, abc_action_bar_default_height_material, abc_action_bar_default_padding_end_material;
            public static int abc_action_bar_default_padding_start_material, abc_action_bar_elevation_material, abc_action_bar_icon_vertical_padding_material, abc_action_bar_overflow_padding_end_material;
            public static int abc_action_bar_overflow_padding_start_material, abc_action_bar_progress_bar_size, abc_action_bar_stacked_max_height, abc_action_bar_stacked_tab_max_width;
            public static int abc_action_bar_subtitle_bottom_margin_material, abc_action_bar_subtitle_top_margin_material, abc_action_button_min_height_material, abc_action_button_min_width_material;
            public static int abc_action_button_min_width_overflow_material, abc_alert_dialog_button_bar_height, abc_button_inset_horizontal_material, abc_button_inset_vertical_material;
            public static int abc_button_padding_horizontal_material, abc_button_padding_vertical_material, abc_cascading_menus_min_smallest_width, abc_config_prefDialogWidth, abc_control_corner_material;
            public static int abc_control_inset_material, abc_control_padding_material, abc_dialog_fixed_height_major, abc_dialog_fixed_height_minor, abc_dialog_fixed_width_major, abc_dialog_fixed_width_minor;
            public static int abc_dialog_min_width_major, abc_dialog_min_width_minor, abc_dialog_padding_material, abc_dialog_padding_top_material, abc_disabled_alpha_material_dark, abc_disabled_alpha_material_light;
            public static int abc_dropdownitem_icon_width, abc_dropdownitem_text_padding_left, abc_dropdownitem_text_padding_right, abc_edit_text_inset_bottom_material, abc_edit_text_inset_horizontal_material;
            public static int abc_edit_text_inset_top_material, abc_floating_window_z, abc_list_item_padding_horizontal_material, abc_panel_menu_list_width, abc_progress_bar_height_material;
            public static int abc_search_view_preferred_height, abc_search_view_preferred_width, abc_seekbar_track_background_height_material, abc_seekbar_track_progress_height_material;
            public static int abc_select_dialog_padding_start_material, abc_switch_padding, abc_text_size_body_1_material, abc_text_size_body_2_material, abc_text_size_button_material;
            public static int abc_text_size_caption_material, abc_text_size_display_1_material, abc_text_size_display_2_material, abc_text_size_display_3_material, abc_text_size_display_4_material;
            public static int abc_text_size_headline_material, abc_text_size_large_material, abc_text_size_medium_material, abc_text_size_menu_header_material, abc_text_size_menu_material;
            public static int abc_text_size_small_material, abc_text_size_subhead_material, abc_text_size_subtitle_material_toolbar, abc_text_size_title_material, abc_text_size_title_material_toolbar;
            public static int activity_horizontal_margin, activity_vertical_margin, bb_height, bottom_bar_elevation, design_appbar_elevation, design_bottom_navigation_active_item_max_width;
            public static int design_bottom_navigation_active_text_size, design_bottom_navigation_height, design_bottom_navigation_item_max_width, design_bottom_navigation_margin, design_bottom_navigation_text_size;
            public static int design_bottom_sheet_modal_elevation, design_bottom_sheet_peek_height_min, design_fab_border_width, design_fab_elevation, design_fab_image_size, design_fab_size_mini;
            public static int design_fab_size_normal, design_fab_translation_z_pressed, design_navigation_elevation, design_navigation_icon_padding, design_navigation_icon_size, design_navigation_max_width;
            public static int design_navigation_padding_bottom, design_navigation_separator_vertical_padding, design_snackbar_action_inline_max_width, design_snackbar_background_corner_radius;
            public static int design_snackbar_elevation, design_snackbar_extra_spacing_horizontal, design_snackbar_max_width, design_snackbar_min_width, design_snackbar_padding_horizontal;
            public static int design_snackbar_padding_vertical, design_snackbar_padding_vertical_2lines, design_snackbar_text_size, design_tab_max_width, design_tab_scrollable_min_width;
            public static int design_tab_text_size, design_tab_text_size_2line, disabled_alpha_material_dark, disabled_alpha_material_light, highlight_alpha_material_colored, highlight_alpha_material_dark;
            public static int highlight_alpha_material_light, item_touch_helper_max_drag_scroll_per_frame, item_touch_helper_swipe_escape_max_velocity, item_touch_helper_swipe_escape_velocity;
            public static int notification_large_icon_height, notification_large_icon_width, notification_subtext_size;
        }

        public partial class Drawable
        {
            public static int abc_ab_share_pack_mtrl_alpha, abc_action_bar_item_background_material, abc_btn_borderless_material, abc_btn_check_material, abc_btn_check_to_on_mtrl_000;
            public static int abc_btn_check_to_on_mtrl_015, abc_btn_colored_material, abc_btn_default_mtrl_shape, abc_btn_radio_material, abc_btn_radio_to_on_mtrl_000, abc_btn_radio_to_on_mtrl_015;
            public static int abc_btn_switch_to_on_mtrl_00001, abc_btn_switch_to_on_mtrl_00012, abc_cab_background_internal_bg, abc_cab_background_top_material, abc_cab_background_top_mtrl_alpha;
            public static int abc_control_background_material, abc_dialog_material_background, abc_edit_text_material, abc_ic_ab_back_material, abc_ic_arrow_drop_right_black_24dp, abc_ic_clear_material;
            public static int abc_ic_commit_search_api_mtrl_alpha, abc_ic_go_search_api_material, abc_ic_menu_copy_mtrl_am_alpha, abc_ic_menu_cut_mtrl_alpha, abc_ic_menu_overflow_material;
            public static int abc_ic_menu_paste_mtrl_am_alpha, abc_ic_menu_selectall_mtrl_alpha, abc_ic_menu_share_mtrl_alpha, abc_ic_search_api_material, abc_ic_star_black_16dp, abc_ic_star_black_36dp;
            public static int abc_ic_star_black_48dp, abc_ic_star_half_black_16dp, abc_ic_star_half_black_36dp, abc_ic_star_half_black_48dp, abc_ic_voice_search_api_material, abc_item_background_holo_dark;
            public static int abc_item_background_holo_light, abc_list_divider_mtrl_alpha, abc_list_focused_holo, abc_list_longpressed_holo, abc_list_pressed_holo_dark, abc_list_pressed_holo_light;
            public static int abc_list_selector_background_transition_holo_dark, abc_list_selector_background_transition_holo_light, abc_list_selector_disabled_holo_dark, abc_list_selector_disabled_holo_light;
            public static int abc_list_selector_holo_dark, abc_list_selector_holo_light, abc_menu_hardkey_panel_mtrl_mult, abc_popup_background_mtrl_mult, abc_ratingbar_indicator_material;
            public static int abc_ratingbar_material, abc_ratingbar_small_material, abc_scrubber_control_off_mtrl_alpha, abc_scrubber_control_to_pressed_mtrl_000, abc_scrubber_control_to_pressed_mtrl_005;
            public static int abc_scrubber_primary_mtrl_alpha, abc_scrubber_track_mtrl_alpha, abc_seekbar_thumb_material, abc_seekbar_tick_mark_material, abc_seekbar_track_material, abc_spinner_mtrl_am_alpha;
            public static int abc_spinner_textfield_background_material, abc_switch_thumb_material, abc_switch_track_mtrl_alpha, abc_tab_indicator_material, abc_tab_indicator_mtrl_alpha;
            public static int abc_text_cursor_material, abc_text_select_handle_left_mtrl_dark, abc_text_select_handle_left_mtrl_light, abc_text_select_handle_middle_mtrl_dark, abc_text_select_handle_middle_mtrl_light;
            public static int abc_text_select_handle_right_mtrl_dark, abc_text_select_handle_right_mtrl_light, abc_textfield_activated_mtrl_alpha, abc_textfield_default_mtrl_alpha, abc_textfield_search_activated_mtrl_alpha;
            public static int abc_textfield_search_default_mtrl_alpha, abc_textfield_search_material, abc_vector_test, bb_bottom_bar_top_shadow, design_fab_background, design_ic_visibility;
            public static int design_snackbar_background, navigation_empty_icon, notification_template_icon_bg;
        }

        public partial class Id
        {
            public static int action0, action_bar, action_bar_activity_content, action_bar_container, action_bar_root, action_bar_spinner, action_bar_subtitle, action_bar_title, action_context_bar;
            public static int action_divider, action_menu_divider, action_menu_presenter, action_mode_bar, action_mode_bar_stub, action_mode_close_button, activity_chooser_view_content;
            public static int add, alertTitle, all, always, auto, bb_bottom_bar_background_overlay, bb_bottom_bar_background_view, bb_bottom_bar_icon, bb_bottom_bar_item_container, bb_bottom_bar_outer_container;
            public static int bb_bottom_bar_shadow, bb_bottom_bar_title, bb_tablet_right_border, bb_user_content_container, beginning, bottom, buttonPanel, cancel_action, center, center_horizontal;
            public static int center_vertical, checkbox, chronometer, clip_horizontal, clip_vertical, collapseActionView, contentPanel, custom, customPanel, decor_content_parent, default_activity_button;
            public static int design_bottom_sheet, design_menu_item_action_area, design_menu_item_action_area_stub, design_menu_item_text, design_navigation_view, disableHome, edit_query;
            public static int end, end_padder, enterAlways, enterAlwaysCollapsed, exitUntilCollapsed, expand_activities_button, expanded_menu, fill, fill_horizontal, fill_vertical, @fixed;
            public static int home, homeAsUp, icon, ifRoom, image, info, item_touch_helper_previous_elevation, left, line1, line3, listMode, list_item, media_actions, middle, mini, multiply;
            public static int navigation_header_container, never, none, normal, parallax, parentPanel, pin, progress_circular, progress_horizontal, radio, right, screen, scroll, scrollIndicatorDown;
            public static int scrollIndicatorUp, scrollView, scrollable, search_badge, search_bar, search_button, search_close_btn, search_edit_frame, search_go_btn, search_mag_icon;
            public static int search_plate, search_src_text, search_voice_btn, select_dialog_listview, shortcut, showCustom, showHome, showTitle, snackbar_action, snackbar_text, snap;
            public static int spacer, split_action_bar, src_atop, src_in, src_over, start, status_bar_latest_event_content, submenuarrow, submit_area, tabMode, text, text2, textSpacerNoButtons;
            public static int text_input_password_toggle, time, title, title_template, top, topPanel, touch_outside, up, useLogo, view_offset_helper, withText, wrap_content;
        }

        public partial class Integer
        {
            public static int abc_config_activityDefaultDur, abc_config_activityShortDur, app_bar_elevation_anim_duration, bottom_sheet_slide_duration, cancel_button_image_alpha, design_snackbar_text_max_lines;
            public static int status_bar_notification_info_maxnum;
        }

        public partial class Layout
        {
            public static int abc_action_bar_title_item, abc_action_bar_up_container, abc_action_menu_item_layout, abc_action_menu_layout, abc_action_mode_bar, abc_action_mode_close_item_material;
            public static int abc_activity_chooser_view, abc_activity_chooser_view_list_item, abc_alert_dialog_button_bar_material, abc_alert_dialog_material, abc_dialog_title_material;
            public static int abc_expanded_menu_layout, abc_list_menu_item_checkbox, abc_list_menu_item_icon, abc_list_menu_item_layout, abc_list_menu_item_radio, abc_popup_menu_header_item_layout;
            public static int abc_popup_menu_item_layout, abc_screen_content_include, abc_screen_simple, abc_screen_simple_overlay_action_mode, abc_screen_toolbar, abc_search_dropdown_item_icons_2line;
            public static int abc_search_view, abc_select_dialog_material, bb_bottom_bar_item_container, bb_bottom_bar_item_container_tablet, bb_bottom_bar_item_fixed, bb_bottom_bar_item_fixed_tablet;
            public static int bb_bottom_bar_item_shifting, design_bottom_sheet_dialog, design_layout_snackbar, design_layout_snackbar_include, design_layout_tab_icon, design_layout_tab_text;
            public static int design_menu_item_action_area, design_navigation_item, design_navigation_item_header, design_navigation_item_separator, design_navigation_item_subheader;
            public static int design_navigation_menu, design_navigation_menu_item, design_text_input_password_icon, notification_media_action, notification_media_cancel_action, notification_template_big_media;
            public static int notification_template_big_media_narrow, notification_template_media, notification_template_part_chronometer, notification_template_part_time, select_dialog_item_material;
            public static int select_dialog_multichoice_material, select_dialog_singlechoice_material, support_simple_spinner_dropdown_item;
        }

        public partial class String
        {
            public static int abc_action_bar_home_description, abc_action_bar_up_description, abc_action_menu_overflow_description, abc_action_mode_done, abc_activity_chooser_view_see_all;
            public static int abc_activitychooserview_choose_application, abc_capital_off, abc_capital_on, abc_font_family_body_1_material, abc_font_family_body_2_material, abc_font_family_button_material;
            public static int abc_font_family_caption_material, abc_font_family_display_1_material, abc_font_family_display_2_material, abc_font_family_display_3_material, abc_font_family_display_4_material;
            public static int abc_font_family_headline_material, abc_font_family_menu_material, abc_font_family_subhead_material, abc_font_family_title_material, abc_search_hint, abc_searchview_description_clear;
            public static int abc_searchview_description_query, abc_searchview_description_search, abc_searchview_description_submit, abc_searchview_description_voice, abc_shareactionprovider_share_with;
            public static int abc_shareactionprovider_share_with_application, abc_toolbar_collapse_description, app_name, appbar_scrolling_view_behavior, bottom_sheet_behavior, character_counter_pattern;
            public static int search_menu_title, status_bar_notification_info_overflow;
        }

        public partial class Style
        {
            public static int AlertDialog_AppCompat, AlertDialog_AppCompat_Light, Animation_AppCompat_Dialog, Animation_AppCompat_DropDownUp, Animation_Design_BottomSheetDialog, BB_BottomBarBadge_Text;
            public static int BB_BottomBarItem, BB_BottomBarItem_Fixed, BB_BottomBarItem_Fixed_TitleAppearance, BB_BottomBarItem_Shifting, BB_BottomBarItem_Shifting_TitleAppearance, BB_BottomBarItem_Tablet;
            public static int BB_BottomBarItem_TitleStyle, Base_AlertDialog_AppCompat, Base_AlertDialog_AppCompat_Light, Base_Animation_AppCompat_Dialog, Base_Animation_AppCompat_DropDownUp;
            public static int Base_DialogWindowTitle_AppCompat, Base_DialogWindowTitleBackground_AppCompat, Base_TextAppearance_AppCompat, Base_TextAppearance_AppCompat_Body1, Base_TextAppearance_AppCompat_Body2;
            public static int Base_TextAppearance_AppCompat_Button, Base_TextAppearance_AppCompat_Caption, Base_TextAppearance_AppCompat_Display1, Base_TextAppearance_AppCompat_Display2;
            public static int Base_TextAppearance_AppCompat_Display3, Base_TextAppearance_AppCompat_Display4, Base_TextAppearance_AppCompat_Headline, Base_TextAppearance_AppCompat_Inverse;
            public static int Base_TextAppearance_AppCompat_Large, Base_TextAppearance_AppCompat_Large_Inverse, Base_TextAppearance_AppCompat_Light_Widget_PopupMenu_Large, Base_TextAppearance_AppCompat_Light_Widget_PopupMenu_Small;
            public static int Base_TextAppearance_AppCompat_Medium, Base_TextAppearance_AppCompat_Medium_Inverse, Base_TextAppearance_AppCompat_Menu, Base_TextAppearance_AppCompat_SearchResult;
            public static int Base_TextAppearance_AppCompat_SearchResult_Subtitle, Base_TextAppearance_AppCompat_SearchResult_Title, Base_TextAppearance_AppCompat_Small, Base_TextAppearance_AppCompat_Small_Inverse;
            public static int Base_TextAppearance_AppCompat_Subhead, Base_TextAppearance_AppCompat_Subhead_Inverse, Base_TextAppearance_AppCompat_Title, Base_TextAppearance_AppCompat_Title_Inverse;
            public static int Base_TextAppearance_AppCompat_Widget_ActionBar_Menu, Base_TextAppearance_AppCompat_Widget_ActionBar_Subtitle, Base_TextAppearance_AppCompat_Widget_ActionBar_Subtitle_Inverse;
            public static int Base_TextAppearance_AppCompat_Widget_ActionBar_Title, Base_TextAppearance_AppCompat_Widget_ActionBar_Title_Inverse, Base_TextAppearance_AppCompat_Widget_ActionMode_Subtitle;
            public static int Base_TextAppearance_AppCompat_Widget_ActionMode_Title, Base_TextAppearance_AppCompat_Widget_Button, Base_TextAppearance_AppCompat_Widget_Button_Inverse;
            public static int Base_TextAppearance_AppCompat_Widget_DropDownItem, Base_TextAppearance_AppCompat_Widget_PopupMenu_Header, Base_TextAppearance_AppCompat_Widget_PopupMenu_Large;
            public static int Base_TextAppearance_AppCompat_Widget_PopupMenu_Small, Base_TextAppearance_AppCompat_Widget_Switch, Base_TextAppearance_AppCompat_Widget_TextView_SpinnerItem;
            public static int Base_TextAppearance_Widget_AppCompat_ExpandedMenu_Item, Base_TextAppearance_Widget_AppCompat_Toolbar_Subtitle, Base_TextAppearance_Widget_AppCompat_Toolbar_Title;
            public static int Base_Theme_AppCompat, Base_Theme_AppCompat_CompactMenu, Base_Theme_AppCompat_Dialog, Base_Theme_AppCompat_Dialog_Alert, Base_Theme_AppCompat_Dialog_FixedSize;
            public static int Base_Theme_AppCompat_Dialog_MinWidth, Base_Theme_AppCompat_DialogWhenLarge, Base_Theme_AppCompat_Light, Base_Theme_AppCompat_Light_DarkActionBar, Base_Theme_AppCompat_Light_Dialog;
            public static int Base_Theme_AppCompat_Light_Dialog_Alert, Base_Theme_AppCompat_Light_Dialog_FixedSize, Base_Theme_AppCompat_Light_Dialog_MinWidth, Base_Theme_AppCompat_Light_DialogWhenLarge;
            public static int Base_ThemeOverlay_AppCompat, Base_ThemeOverlay_AppCompat_ActionBar, Base_ThemeOverlay_AppCompat_Dark, Base_ThemeOverlay_AppCompat_Dark_ActionBar, Base_ThemeOverlay_AppCompat_Dialog;
            public static int Base_ThemeOverlay_AppCompat_Dialog_Alert, Base_ThemeOverlay_AppCompat_Light, Base_V11_Theme_AppCompat_Dialog, Base_V11_Theme_AppCompat_Light_Dialog, Base_V11_ThemeOverlay_AppCompat_Dialog;
            public static int Base_V12_Widget_AppCompat_AutoCompleteTextView, Base_V12_Widget_AppCompat_EditText, Base_V21_Theme_AppCompat, Base_V21_Theme_AppCompat_Dialog, Base_V21_Theme_AppCompat_Light;
            public static int Base_V21_Theme_AppCompat_Light_Dialog, Base_V21_ThemeOverlay_AppCompat_Dialog, Base_V22_Theme_AppCompat, Base_V22_Theme_AppCompat_Light, Base_V23_Theme_AppCompat;
            public static int Base_V23_Theme_AppCompat_Light, Base_V7_Theme_AppCompat, Base_V7_Theme_AppCompat_Dialog, Base_V7_Theme_AppCompat_Light, Base_V7_Theme_AppCompat_Light_Dialog;
            public static int Base_V7_ThemeOverlay_AppCompat_Dialog, Base_V7_Widget_AppCompat_AutoCompleteTextView, Base_V7_Widget_AppCompat_EditText, Base_Widget_AppCompat_ActionBar;
            public static int Base_Widget_AppCompat_ActionBar_Solid, Base_Widget_AppCompat_ActionBar_TabBar, Base_Widget_AppCompat_ActionBar_TabText, Base_Widget_AppCompat_ActionBar_TabView;
            public static int Base_Widget_AppCompat_ActionButton, Base_Widget_AppCompat_ActionButton_CloseMode, Base_Widget_AppCompat_ActionButton_Overflow, Base_Widget_AppCompat_ActionMode;
            public static int Base_Widget_AppCompat_ActivityChooserView, Base_Widget_AppCompat_AutoCompleteTextView, Base_Widget_AppCompat_Button, Base_Widget_AppCompat_Button_Borderless;
            public static int Base_Widget_AppCompat_Button_Borderless_Colored, Base_Widget_AppCompat_Button_ButtonBar_AlertDialog, Base_Widget_AppCompat_Button_Colored, Base_Widget_AppCompat_Button_Small;
            public static int Base_Widget_AppCompat_ButtonBar, Base_Widget_AppCompat_ButtonBar_AlertDialog, Base_Widget_AppCompat_CompoundButton_CheckBox, Base_Widget_AppCompat_CompoundButton_RadioButton;
            public static int Base_Widget_AppCompat_CompoundButton_Switch, Base_Widget_AppCompat_DrawerArrowToggle, Base_Widget_AppCompat_DrawerArrowToggle_Common, Base_Widget_AppCompat_DropDownItem_Spinner;
            public static int Base_Widget_AppCompat_EditText, Base_Widget_AppCompat_ImageButton, Base_Widget_AppCompat_Light_ActionBar, Base_Widget_AppCompat_Light_ActionBar_Solid, Base_Widget_AppCompat_Light_ActionBar_TabBar;
            public static int Base_Widget_AppCompat_Light_ActionBar_TabText, Base_Widget_AppCompat_Light_ActionBar_TabText_Inverse, Base_Widget_AppCompat_Light_ActionBar_TabView, Base_Widget_AppCompat_Light_PopupMenu;
            public static int Base_Widget_AppCompat_Light_PopupMenu_Overflow, Base_Widget_AppCompat_ListMenuView, Base_Widget_AppCompat_ListPopupWindow, Base_Widget_AppCompat_ListView;
            public static int Base_Widget_AppCompat_ListView_DropDown, Base_Widget_AppCompat_ListView_Menu, Base_Widget_AppCompat_PopupMenu, Base_Widget_AppCompat_PopupMenu_Overflow;
            public static int Base_Widget_AppCompat_PopupWindow, Base_Widget_AppCompat_ProgressBar, Base_Widget_AppCompat_ProgressBar_Horizontal, Base_Widget_AppCompat_RatingBar, Base_Widget_AppCompat_RatingBar_Indicator;
            public static int Base_Widget_AppCompat_RatingBar_Small, Base_Widget_AppCompat_SearchView, Base_Widget_AppCompat_SearchView_ActionBar, Base_Widget_AppCompat_SeekBar, Base_Widget_AppCompat_SeekBar_Discrete;
            public static int Base_Widget_AppCompat_Spinner, Base_Widget_AppCompat_Spinner_Underlined, Base_Widget_AppCompat_TextView_SpinnerItem, Base_Widget_AppCompat_Toolbar, Base_Widget_AppCompat_Toolbar_Button_Navigation;
            public static int Base_Widget_Design_AppBarLayout, Base_Widget_Design_TabLayout, Platform_AppCompat, Platform_AppCompat_Light, Platform_ThemeOverlay_AppCompat, Platform_ThemeOverlay_AppCompat_Dark;
            public static int Platform_ThemeOverlay_AppCompat_Light, Platform_V11_AppCompat, Platform_V11_AppCompat_Light, Platform_V14_AppCompat, Platform_V14_AppCompat_Light, Platform_Widget_AppCompat_Spinner;
            public static int RtlOverlay_DialogWindowTitle_AppCompat, RtlOverlay_Widget_AppCompat_ActionBar_TitleItem, RtlOverlay_Widget_AppCompat_DialogTitle_Icon, RtlOverlay_Widget_AppCompat_PopupMenuItem;
            public static int RtlOverlay_Widget_AppCompat_PopupMenuItem_InternalGroup, RtlOverlay_Widget_AppCompat_PopupMenuItem_Text, RtlOverlay_Widget_AppCompat_Search_DropDown, RtlOverlay_Widget_AppCompat_Search_DropDown_Icon1;
            public static int RtlOverlay_Widget_AppCompat_Search_DropDown_Icon2, RtlOverlay_Widget_AppCompat_Search_DropDown_Query, RtlOverlay_Widget_AppCompat_Search_DropDown_Text, RtlOverlay_Widget_AppCompat_SearchView_MagIcon;
            public static int RtlUnderlay_Widget_AppCompat_ActionButton, RtlUnderlay_Widget_AppCompat_ActionButton_Overflow, TextAppearance_AppCompat, TextAppearance_AppCompat_Body1;
            public static int TextAppearance_AppCompat_Body2, TextAppearance_AppCompat_Button, TextAppearance_AppCompat_Caption, TextAppearance_AppCompat_Display1, TextAppearance_AppCompat_Display2;
            public static int TextAppearance_AppCompat_Display3, TextAppearance_AppCompat_Display4, TextAppearance_AppCompat_Headline, TextAppearance_AppCompat_Inverse, TextAppearance_AppCompat_Large;
            public static int TextAppearance_AppCompat_Large_Inverse, TextAppearance_AppCompat_Light_SearchResult_Subtitle, TextAppearance_AppCompat_Light_SearchResult_Title, TextAppearance_AppCompat_Light_Widget_PopupMenu_Large;
            public static int TextAppearance_AppCompat_Light_Widget_PopupMenu_Small, TextAppearance_AppCompat_Medium, TextAppearance_AppCompat_Medium_Inverse, TextAppearance_AppCompat_Menu;
            public static int TextAppearance_AppCompat_SearchResult_Subtitle, TextAppearance_AppCompat_SearchResult_Title, TextAppearance_AppCompat_Small, TextAppearance_AppCompat_Small_Inverse;
            public static int TextAppearance_AppCompat_Subhead, TextAppearance_AppCompat_Subhead_Inverse, TextAppearance_AppCompat_Title, TextAppearance_AppCompat_Title_Inverse, TextAppearance_AppCompat_Widget_ActionBar_Menu;
            public static int TextAppearance_AppCompat_Widget_ActionBar_Subtitle, TextAppearance_AppCompat_Widget_ActionBar_Subtitle_Inverse, TextAppearance_AppCompat_Widget_ActionBar_Title;
            public static int TextAppearance_AppCompat_Widget_ActionBar_Title_Inverse, TextAppearance_AppCompat_Widget_ActionMode_Subtitle, TextAppearance_AppCompat_Widget_ActionMode_Subtitle_Inverse;
            public static int TextAppearance_AppCompat_Widget_ActionMode_Title, TextAppearance_AppCompat_Widget_ActionMode_Title_Inverse, TextAppearance_AppCompat_Widget_Button, TextAppearance_AppCompat_Widget_Button_Inverse;
            public static int TextAppearance_AppCompat_Widget_DropDownItem, TextAppearance_AppCompat_Widget_PopupMenu_Header, TextAppearance_AppCompat_Widget_PopupMenu_Large, TextAppearance_AppCompat_Widget_PopupMenu_Small;
            public static int TextAppearance_AppCompat_Widget_Switch, TextAppearance_AppCompat_Widget_TextView_SpinnerItem, TextAppearance_Design_CollapsingToolbar_Expanded, TextAppearance_Design_Counter;
            public static int TextAppearance_Design_Counter_Overflow, TextAppearance_Design_Error, TextAppearance_Design_Hint, TextAppearance_Design_Snackbar_Message, TextAppearance_Design_Tab;
            public static int TextAppearance_Widget_AppCompat_ExpandedMenu_Item, TextAppearance_Widget_AppCompat_Toolbar_Subtitle, TextAppearance_Widget_AppCompat_Toolbar_Title, Theme_AppCompat;
            public static int Theme_AppCompat_CompactMenu, Theme_AppCompat_DayNight, Theme_AppCompat_DayNight_DarkActionBar, Theme_AppCompat_DayNight_Dialog, Theme_AppCompat_DayNight_Dialog_Alert;
            public static int Theme_AppCompat_DayNight_Dialog_MinWidth, Theme_AppCompat_DayNight_DialogWhenLarge, Theme_AppCompat_DayNight_NoActionBar, Theme_AppCompat_Dialog, Theme_AppCompat_Dialog_Alert;
            public static int Theme_AppCompat_Dialog_MinWidth, Theme_AppCompat_DialogWhenLarge, Theme_AppCompat_Light, Theme_AppCompat_Light_DarkActionBar, Theme_AppCompat_Light_Dialog;
            public static int Theme_AppCompat_Light_Dialog_Alert, Theme_AppCompat_Light_Dialog_MinWidth, Theme_AppCompat_Light_DialogWhenLarge, Theme_AppCompat_Light_NoActionBar, Theme_AppCompat_NoActionBar;
            public static int Theme_Design, Theme_Design_BottomSheetDialog, Theme_Design_Light, Theme_Design_Light_BottomSheetDialog, Theme_Design_Light_NoActionBar, Theme_Design_NoActionBar;
            public static int ThemeOverlay_AppCompat, ThemeOverlay_AppCompat_ActionBar, ThemeOverlay_AppCompat_Dark, ThemeOverlay_AppCompat_Dark_ActionBar, ThemeOverlay_AppCompat_Dialog;
            public static int ThemeOverlay_AppCompat_Dialog_Alert, ThemeOverlay_AppCompat_Light, Widget_AppCompat_ActionBar, Widget_AppCompat_ActionBar_Solid, Widget_AppCompat_ActionBar_TabBar;
            public static int Widget_AppCompat_ActionBar_TabText, Widget_AppCompat_ActionBar_TabView, Widget_AppCompat_ActionButton, Widget_AppCompat_ActionButton_CloseMode, Widget_AppCompat_ActionButton_Overflow;
            public static int Widget_AppCompat_ActionMode, Widget_AppCompat_ActivityChooserView, Widget_AppCompat_AutoCompleteTextView, Widget_AppCompat_Button, Widget_AppCompat_Button_Borderless;
            public static int Widget_AppCompat_Button_Borderless_Colored, Widget_AppCompat_Button_ButtonBar_AlertDialog, Widget_AppCompat_Button_Colored, Widget_AppCompat_Button_Small;
            public static int Widget_AppCompat_ButtonBar, Widget_AppCompat_ButtonBar_AlertDialog, Widget_AppCompat_CompoundButton_CheckBox, Widget_AppCompat_CompoundButton_RadioButton;
            public static int Widget_AppCompat_CompoundButton_Switch, Widget_AppCompat_DrawerArrowToggle, Widget_AppCompat_DropDownItem_Spinner, Widget_AppCompat_EditText, Widget_AppCompat_ImageButton;
            public static int Widget_AppCompat_Light_ActionBar, Widget_AppCompat_Light_ActionBar_Solid, Widget_AppCompat_Light_ActionBar_Solid_Inverse, Widget_AppCompat_Light_ActionBar_TabBar;
            public static int Widget_AppCompat_Light_ActionBar_TabBar_Inverse, Widget_AppCompat_Light_ActionBar_TabText, Widget_AppCompat_Light_ActionBar_TabText_Inverse, Widget_AppCompat_Light_ActionBar_TabView;
            public static int Widget_AppCompat_Light_ActionBar_TabView_Inverse, Widget_AppCompat_Light_ActionButton, Widget_AppCompat_Light_ActionButton_CloseMode, Widget_AppCompat_Light_ActionButton_Overflow;
            public static int Widget_AppCompat_Light_ActionMode_Inverse, Widget_AppCompat_Light_ActivityChooserView, Widget_AppCompat_Light_AutoCompleteTextView, Widget_AppCompat_Light_DropDownItem_Spinner;
            public static int Widget_AppCompat_Light_ListPopupWindow, Widget_AppCompat_Light_ListView_DropDown, Widget_AppCompat_Light_PopupMenu, Widget_AppCompat_Light_PopupMenu_Overflow;
            public static int Widget_AppCompat_Light_SearchView, Widget_AppCompat_Light_Spinner_DropDown_ActionBar, Widget_AppCompat_ListMenuView, Widget_AppCompat_ListPopupWindow, Widget_AppCompat_ListView;
            public static int Widget_AppCompat_ListView_DropDown, Widget_AppCompat_ListView_Menu, Widget_AppCompat_PopupMenu, Widget_AppCompat_PopupMenu_Overflow, Widget_AppCompat_PopupWindow;
            public static int Widget_AppCompat_ProgressBar, Widget_AppCompat_ProgressBar_Horizontal, Widget_AppCompat_RatingBar, Widget_AppCompat_RatingBar_Indicator, Widget_AppCompat_RatingBar_Small;
            public static int Widget_AppCompat_SearchView, Widget_AppCompat_SearchView_ActionBar, Widget_AppCompat_SeekBar, Widget_AppCompat_SeekBar_Discrete, Widget_AppCompat_Spinner;
            public static int Widget_AppCompat_Spinner_DropDown, Widget_AppCompat_Spinner_DropDown_ActionBar, Widget_AppCompat_Spinner_Underlined, Widget_AppCompat_TextView_SpinnerItem;
            public static int Widget_AppCompat_Toolbar, Widget_AppCompat_Toolbar_Button_Navigation, Widget_Design_AppBarLayout, Widget_Design_BottomSheet_Modal, Widget_Design_CollapsingToolbar;
            public static int Widget_Design_CoordinatorLayout, Widget_Design_FloatingActionButton, Widget_Design_NavigationView, Widget_Design_ScrimInsetsFrameLayout, Widget_Design_Snackbar;
            public static int Widget_Design_TabLayout, Widget_Design_TextInputLayout;
        }

        public partial class Styleable
        {
            public static int ActionBar_background, ActionBar_backgroundSplit, ActionBar_backgroundStacked, ActionBar_contentInsetEnd, ActionBar_contentInsetEndWithActions, ActionBar_contentInsetLeft;
            public static int ActionBar_contentInsetRight, ActionBar_contentInsetStart, ActionBar_contentInsetStartWithNavigation, ActionBar_customNavigationLayout, ActionBar_displayOptions;
            public static int ActionBar_divider, ActionBar_elevation, ActionBar_height, ActionBar_hideOnContentScroll, ActionBar_homeAsUpIndicator, ActionBar_homeLayout, ActionBar_icon;
            public static int ActionBar_indeterminateProgressStyle, ActionBar_itemPadding, ActionBar_logo, ActionBar_navigationMode, ActionBar_popupTheme, ActionBar_progressBarPadding;
            public static int ActionBar_progressBarStyle, ActionBar_subtitle, ActionBar_subtitleTextStyle, ActionBar_title, ActionBar_titleTextStyle, ActionBarLayout_android_layout_gravity;
            public static int ActionMenuItemView_android_minWidth, ActionMode_background, ActionMode_backgroundSplit, ActionMode_closeItemLayout, ActionMode_height, ActionMode_subtitleTextStyle;
            public static int ActionMode_titleTextStyle, ActivityChooserView_expandActivityOverflowButtonDrawable, ActivityChooserView_initialActivityCount, AlertDialog_android_layout;
            public static int AlertDialog_buttonPanelSideLayout, AlertDialog_listItemLayout, AlertDialog_listLayout, AlertDialog_multiChoiceItemLayout, AlertDialog_singleChoiceItemLayout;
            public static int AppBarLayout_android_background, AppBarLayout_elevation, AppBarLayout_expanded, AppBarLayoutStates_state_collapsed, AppBarLayoutStates_state_collapsible;
            public static int AppBarLayout_Layout_layout_scrollFlags, AppBarLayout_Layout_layout_scrollInterpolator, AppCompatImageView_android_src, AppCompatImageView_srcCompat, AppCompatSeekBar_android_thumb;
            public static int AppCompatSeekBar_tickMark, AppCompatSeekBar_tickMarkTint, AppCompatSeekBar_tickMarkTintMode, AppCompatTextHelper_android_drawableBottom, AppCompatTextHelper_android_drawableEnd;
            public static int AppCompatTextHelper_android_drawableLeft, AppCompatTextHelper_android_drawableRight, AppCompatTextHelper_android_drawableStart, AppCompatTextHelper_android_drawableTop;
            public static int AppCompatTextHelper_android_textAppearance, AppCompatTextView_android_textAppearance, AppCompatTextView_textAllCaps, AppCompatTheme_actionBarDivider, AppCompatTheme_actionBarItemBackground;
            public static int AppCompatTheme_actionBarPopupTheme, AppCompatTheme_actionBarSize, AppCompatTheme_actionBarSplitStyle, AppCompatTheme_actionBarStyle, AppCompatTheme_actionBarTabBarStyle;
            public static int AppCompatTheme_actionBarTabStyle, AppCompatTheme_actionBarTabTextStyle, AppCompatTheme_actionBarTheme, AppCompatTheme_actionBarWidgetTheme, AppCompatTheme_actionButtonStyle;
            public static int AppCompatTheme_actionDropDownStyle, AppCompatTheme_actionMenuTextAppearance, AppCompatTheme_actionMenuTextColor, AppCompatTheme_actionModeBackground, AppCompatTheme_actionModeCloseButtonStyle;
            public static int AppCompatTheme_actionModeCloseDrawable, AppCompatTheme_actionModeCopyDrawable, AppCompatTheme_actionModeCutDrawable, AppCompatTheme_actionModeFindDrawable;
            public static int AppCompatTheme_actionModePasteDrawable, AppCompatTheme_actionModePopupWindowStyle, AppCompatTheme_actionModeSelectAllDrawable, AppCompatTheme_actionModeShareDrawable;
            public static int AppCompatTheme_actionModeSplitBackground, AppCompatTheme_actionModeStyle, AppCompatTheme_actionModeWebSearchDrawable, AppCompatTheme_actionOverflowButtonStyle;
            public static int AppCompatTheme_actionOverflowMenuStyle, AppCompatTheme_activityChooserViewStyle, AppCompatTheme_alertDialogButtonGroupStyle, AppCompatTheme_alertDialogCenterButtons;
            public static int AppCompatTheme_alertDialogStyle, AppCompatTheme_alertDialogTheme, AppCompatTheme_android_windowAnimationStyle, AppCompatTheme_android_windowIsFloating, AppCompatTheme_autoCompleteTextViewStyle;
            public static int AppCompatTheme_borderlessButtonStyle, AppCompatTheme_buttonBarButtonStyle, AppCompatTheme_buttonBarNegativeButtonStyle, AppCompatTheme_buttonBarNeutralButtonStyle;
            public static int AppCompatTheme_buttonBarPositiveButtonStyle, AppCompatTheme_buttonBarStyle, AppCompatTheme_buttonStyle, AppCompatTheme_buttonStyleSmall, AppCompatTheme_checkboxStyle;
            public static int AppCompatTheme_checkedTextViewStyle, AppCompatTheme_colorAccent, AppCompatTheme_colorBackgroundFloating, AppCompatTheme_colorButtonNormal, AppCompatTheme_colorControlActivated;
            public static int AppCompatTheme_colorControlHighlight, AppCompatTheme_colorControlNormal, AppCompatTheme_colorPrimary, AppCompatTheme_colorPrimaryDark, AppCompatTheme_colorSwitchThumbNormal;
            public static int AppCompatTheme_controlBackground, AppCompatTheme_dialogPreferredPadding, AppCompatTheme_dialogTheme, AppCompatTheme_dividerHorizontal, AppCompatTheme_dividerVertical;
            public static int AppCompatTheme_dropDownListViewStyle, AppCompatTheme_dropdownListPreferredItemHeight, AppCompatTheme_editTextBackground, AppCompatTheme_editTextColor, AppCompatTheme_editTextStyle;
            public static int AppCompatTheme_homeAsUpIndicator, AppCompatTheme_imageButtonStyle, AppCompatTheme_listChoiceBackgroundIndicator, AppCompatTheme_listDividerAlertDialog, AppCompatTheme_listMenuViewStyle;
            public static int AppCompatTheme_listPopupWindowStyle, AppCompatTheme_listPreferredItemHeight, AppCompatTheme_listPreferredItemHeightLarge, AppCompatTheme_listPreferredItemHeightSmall;
            public static int AppCompatTheme_listPreferredItemPaddingLeft, AppCompatTheme_listPreferredItemPaddingRight, AppCompatTheme_panelBackground, AppCompatTheme_panelMenuListTheme;
            public static int AppCompatTheme_panelMenuListWidth, AppCompatTheme_popupMenuStyle, AppCompatTheme_popupWindowStyle, AppCompatTheme_radioButtonStyle, AppCompatTheme_ratingBarStyle;
            public static int AppCompatTheme_ratingBarStyleIndicator, AppCompatTheme_ratingBarStyleSmall, AppCompatTheme_searchViewStyle, AppCompatTheme_seekBarStyle, AppCompatTheme_selectableItemBackground;
            public static int AppCompatTheme_selectableItemBackgroundBorderless, AppCompatTheme_spinnerDropDownItemStyle, AppCompatTheme_spinnerStyle, AppCompatTheme_switchStyle, AppCompatTheme_textAppearanceLargePopupMenu;
            public static int AppCompatTheme_textAppearanceListItem, AppCompatTheme_textAppearanceListItemSmall, AppCompatTheme_textAppearancePopupMenuHeader, AppCompatTheme_textAppearanceSearchResultSubtitle;
            public static int AppCompatTheme_textAppearanceSearchResultTitle, AppCompatTheme_textAppearanceSmallPopupMenu, AppCompatTheme_textColorAlertDialogListItem, AppCompatTheme_textColorSearchUrl;
            public static int AppCompatTheme_toolbarNavigationButtonStyle, AppCompatTheme_toolbarStyle, AppCompatTheme_windowActionBar, AppCompatTheme_windowActionBarOverlay, AppCompatTheme_windowActionModeOverlay;
            public static int AppCompatTheme_windowFixedHeightMajor, AppCompatTheme_windowFixedHeightMinor, AppCompatTheme_windowFixedWidthMajor, AppCompatTheme_windowFixedWidthMinor;
            public static int AppCompatTheme_windowMinWidthMajor, AppCompatTheme_windowMinWidthMinor, AppCompatTheme_windowNoTitle, BottomSheetBehavior_Layout_behavior_hideable, BottomSheetBehavior_Layout_behavior_peekHeight;
            public static int BottomSheetBehavior_Layout_behavior_skipCollapsed, ButtonBarLayout_allowStacking, CollapsingToolbarLayout_collapsedTitleGravity, CollapsingToolbarLayout_collapsedTitleTextAppearance;
            public static int CollapsingToolbarLayout_contentScrim, CollapsingToolbarLayout_expandedTitleGravity, CollapsingToolbarLayout_expandedTitleMargin, CollapsingToolbarLayout_expandedTitleMarginBottom;
            public static int CollapsingToolbarLayout_expandedTitleMarginEnd, CollapsingToolbarLayout_expandedTitleMarginStart, CollapsingToolbarLayout_expandedTitleMarginTop, CollapsingToolbarLayout_expandedTitleTextAppearance;
            public static int CollapsingToolbarLayout_scrimAnimationDuration, CollapsingToolbarLayout_scrimVisibleHeightTrigger, CollapsingToolbarLayout_statusBarScrim, CollapsingToolbarLayout_title;
            public static int CollapsingToolbarLayout_titleEnabled, CollapsingToolbarLayout_toolbarId, CollapsingToolbarLayout_Layout_layout_collapseMode, CollapsingToolbarLayout_Layout_layout_collapseParallaxMultiplier;
            public static int ColorStateListItem_alpha, ColorStateListItem_android_alpha, ColorStateListItem_android_color, CompoundButton_android_button, CompoundButton_buttonTint, CompoundButton_buttonTintMode;
            public static int CoordinatorLayout_keylines, CoordinatorLayout_statusBarBackground, CoordinatorLayout_Layout_android_layout_gravity, CoordinatorLayout_Layout_layout_anchor;
            public static int CoordinatorLayout_Layout_layout_anchorGravity, CoordinatorLayout_Layout_layout_behavior, CoordinatorLayout_Layout_layout_dodgeInsetEdges, CoordinatorLayout_Layout_layout_insetEdge;
            public static int CoordinatorLayout_Layout_layout_keyline, DesignTheme_bottomSheetDialogTheme, DesignTheme_bottomSheetStyle, DesignTheme_textColorError, DrawerArrowToggle_arrowHeadLength;
            public static int DrawerArrowToggle_arrowShaftLength, DrawerArrowToggle_barLength, DrawerArrowToggle_color, DrawerArrowToggle_drawableSize, DrawerArrowToggle_gapBetweenBars;
            public static int DrawerArrowToggle_spinBars, DrawerArrowToggle_thickness, FloatingActionButton_backgroundTint, FloatingActionButton_backgroundTintMode, FloatingActionButton_borderWidth;
            public static int FloatingActionButton_elevation, FloatingActionButton_fabSize, FloatingActionButton_pressedTranslationZ, FloatingActionButton_rippleColor, FloatingActionButton_useCompatPadding;
            public static int FloatingActionButton_Behavior_Layout_behavior_autoHide, ForegroundLinearLayout_android_foreground, ForegroundLinearLayout_android_foregroundGravity, ForegroundLinearLayout_foregroundInsidePadding;
            public static int LinearLayoutCompat_android_baselineAligned, LinearLayoutCompat_android_baselineAlignedChildIndex, LinearLayoutCompat_android_gravity, LinearLayoutCompat_android_orientation;
            public static int LinearLayoutCompat_android_weightSum, LinearLayoutCompat_divider, LinearLayoutCompat_dividerPadding, LinearLayoutCompat_measureWithLargestChild, LinearLayoutCompat_showDividers;
            public static int LinearLayoutCompat_Layout_android_layout_gravity, LinearLayoutCompat_Layout_android_layout_height, LinearLayoutCompat_Layout_android_layout_weight, LinearLayoutCompat_Layout_android_layout_width;
            public static int ListPopupWindow_android_dropDownHorizontalOffset, ListPopupWindow_android_dropDownVerticalOffset, MenuGroup_android_checkableBehavior, MenuGroup_android_enabled;
            public static int MenuGroup_android_id, MenuGroup_android_menuCategory, MenuGroup_android_orderInCategory, MenuGroup_android_visible, MenuItem_actionLayout, MenuItem_actionProviderClass;
            public static int MenuItem_actionViewClass, MenuItem_android_alphabeticShortcut, MenuItem_android_checkable, MenuItem_android_checked, MenuItem_android_enabled, MenuItem_android_icon;
            public static int MenuItem_android_id, MenuItem_android_menuCategory, MenuItem_android_numericShortcut, MenuItem_android_onClick, MenuItem_android_orderInCategory, MenuItem_android_title;
            public static int MenuItem_android_titleCondensed, MenuItem_android_visible, MenuItem_showAsAction, MenuView_android_headerBackground, MenuView_android_horizontalDivider;
            public static int MenuView_android_itemBackground, MenuView_android_itemIconDisabledAlpha, MenuView_android_itemTextAppearance, MenuView_android_verticalDivider, MenuView_android_windowAnimationStyle;
            public static int MenuView_preserveIconSpacing, MenuView_subMenuArrow, NavigationView_android_background, NavigationView_android_fitsSystemWindows, NavigationView_android_maxWidth;
            public static int NavigationView_elevation, NavigationView_headerLayout, NavigationView_itemBackground, NavigationView_itemIconTint, NavigationView_itemTextAppearance, NavigationView_itemTextColor;
            public static int NavigationView_menu, PopupWindow_android_popupAnimationStyle, PopupWindow_android_popupBackground, PopupWindow_overlapAnchor, PopupWindowBackgroundState_state_above_anchor;
            public static int RecyclerView_android_descendantFocusability, RecyclerView_android_orientation, RecyclerView_layoutManager, RecyclerView_reverseLayout, RecyclerView_spanCount;
            public static int RecyclerView_stackFromEnd, ScrimInsetsFrameLayout_insetForeground, ScrollingViewBehavior_Layout_behavior_overlapTop, SearchView_android_focusable, SearchView_android_imeOptions;
            public static int SearchView_android_inputType, SearchView_android_maxWidth, SearchView_closeIcon, SearchView_commitIcon, SearchView_defaultQueryHint, SearchView_goIcon, SearchView_iconifiedByDefault;
            public static int SearchView_layout, SearchView_queryBackground, SearchView_queryHint, SearchView_searchHintIcon, SearchView_searchIcon, SearchView_submitBackground, SearchView_suggestionRowLayout;
            public static int SearchView_voiceIcon, SnackbarLayout_android_maxWidth, SnackbarLayout_elevation, SnackbarLayout_maxActionInlineWidth, Spinner_android_dropDownWidth, Spinner_android_entries;
            public static int Spinner_android_popupBackground, Spinner_android_prompt, Spinner_popupTheme, SwitchCompat_android_textOff, SwitchCompat_android_textOn, SwitchCompat_android_thumb;
            public static int SwitchCompat_showText, SwitchCompat_splitTrack, SwitchCompat_switchMinWidth, SwitchCompat_switchPadding, SwitchCompat_switchTextAppearance, SwitchCompat_thumbTextPadding;
            public static int SwitchCompat_thumbTint, SwitchCompat_thumbTintMode, SwitchCompat_track, SwitchCompat_trackTint, SwitchCompat_trackTintMode, TabItem_android_icon, TabItem_android_layout;
            public static int TabItem_android_text, TabLayout_tabBackground, TabLayout_tabContentStart, TabLayout_tabGravity, TabLayout_tabIndicatorColor, TabLayout_tabIndicatorHeight;
            public static int TabLayout_tabMaxWidth, TabLayout_tabMinWidth, TabLayout_tabMode, TabLayout_tabPadding, TabLayout_tabPaddingBottom, TabLayout_tabPaddingEnd, TabLayout_tabPaddingStart;
            public static int TabLayout_tabPaddingTop, TabLayout_tabSelectedTextColor, TabLayout_tabTextAppearance, TabLayout_tabTextColor, TextAppearance_android_shadowColor, TextAppearance_android_shadowDx;
            public static int TextAppearance_android_shadowDy, TextAppearance_android_shadowRadius, TextAppearance_android_textColor, TextAppearance_android_textSize, TextAppearance_android_textStyle;
            public static int TextAppearance_android_typeface, TextAppearance_textAllCaps, TextInputLayout_android_hint, TextInputLayout_android_textColorHint, TextInputLayout_counterEnabled;
            public static int TextInputLayout_counterMaxLength, TextInputLayout_counterOverflowTextAppearance, TextInputLayout_counterTextAppearance, TextInputLayout_errorEnabled, TextInputLayout_errorTextAppearance;
            public static int TextInputLayout_hintAnimationEnabled, TextInputLayout_hintEnabled, TextInputLayout_hintTextAppearance, TextInputLayout_passwordToggleContentDescription;
            public static int TextInputLayout_passwordToggleDrawable, TextInputLayout_passwordToggleEnabled, TextInputLayout_passwordToggleTint, TextInputLayout_passwordToggleTintMode;
            public static int Toolbar_android_gravity, Toolbar_android_minHeight, Toolbar_buttonGravity, Toolbar_collapseContentDescription, Toolbar_collapseIcon, Toolbar_contentInsetEnd;
            public static int Toolbar_contentInsetEndWithActions, Toolbar_contentInsetLeft, Toolbar_contentInsetRight, Toolbar_contentInsetStart, Toolbar_contentInsetStartWithNavigation;
            public static int Toolbar_logo, Toolbar_logoDescription, Toolbar_maxButtonHeight, Toolbar_navigationContentDescription, Toolbar_navigationIcon, Toolbar_popupTheme, Toolbar_subtitle;
            public static int Toolbar_subtitleTextAppearance, Toolbar_subtitleTextColor, Toolbar_title, Toolbar_titleMargin, Toolbar_titleMarginBottom, Toolbar_titleMarginEnd, Toolbar_titleMarginStart;
            public static int Toolbar_titleMarginTop, Toolbar_titleMargins, Toolbar_titleTextAppearance, Toolbar_titleTextColor, View_android_focusable, View_android_theme, View_paddingEnd;
            public static int View_paddingStart, View_theme, ViewBackgroundHelper_android_background, ViewBackgroundHelper_backgroundTint, ViewBackgroundHelper_backgroundTintMode, ViewStubCompat_android_id;
            public static int ViewStubCompat_android_inflatedId, ViewStubCompat_android_layout;
            public static int[] ActionBar, ActionBarLayout, ActionMenuItemView, ActionMenuView, ActionMode, ActivityChooserView, AlertDialog, AppBarLayout, AppBarLayoutStates, AppBarLayout_Layout;
            public static int[] AppCompatImageView, AppCompatSeekBar, AppCompatTextHelper, AppCompatTextView, AppCompatTheme, BottomSheetBehavior_Layout, ButtonBarLayout, CollapsingToolbarLayout;
            public static int[] CollapsingToolbarLayout_Layout, ColorStateListItem, CompoundButton, CoordinatorLayout, CoordinatorLayout_Layout, DesignTheme, DrawerArrowToggle, FloatingActionButton;
            public static int[] FloatingActionButton_Behavior_Layout, ForegroundLinearLayout, LinearLayoutCompat, LinearLayoutCompat_Layout, ListPopupWindow, MenuGroup, MenuItem, MenuView;
            public static int[] NavigationView, PopupWindow, PopupWindowBackgroundState, RecyclerView, ScrimInsetsFrameLayout, ScrollingViewBehavior_Layout, SearchView, SnackbarLayout;
            public static int[] Spinner, SwitchCompat, TabItem, TabLayout, TextAppearance, TextInputLayout, Toolbar, View, ViewBackgroundHelper, ViewStubCompat;
        }
    }
}
