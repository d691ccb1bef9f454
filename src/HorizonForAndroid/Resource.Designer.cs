#pragma warning disable 1591

namespace HorizonForAndroid {
	
	
	public partial class Resource {
		
		public partial class Drawable
		{
			
			// aapt resource value: 0x7f070000
			public const int cloud_stacked = 2131165184;
			
			// aapt resource value: 0x7f070001
			public const int cloud_up = 2131165185;
			
			// aapt resource value: 0x7f070002
			public const int ic_cloud = 2131165186;
			
			// aapt resource value: 0x7f070003
			public const int Logo = 2131165187;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
		
		public partial class Id
		{
			
			// aapt resource value: 0x7f080000
			public const int bgListView = 2131230720;
			
			// aapt resource value: 0x7f080001
			public const int categoryDisplayText = 2131230721;
			
			// aapt resource value: 0x7f080002
			public const int categoryListItems = 2131230722;
			
			// aapt resource value: 0x7f080003
			public const int categorySubText = 2131230723;
			
			// aapt resource value: 0x7f080004
			public const int classButtonPosition1 = 2131230724;
			
			// aapt resource value: 0x7f080005
			public const int classButtonPosition2 = 2131230725;
			
			// aapt resource value: 0x7f080006
			public const int classButtonPosition3 = 2131230726;
			
			// aapt resource value: 0x7f080007
			public const int clearButton = 2131230727;
			
			// aapt resource value: 0x7f080008
			public const int clearSearchButton = 2131230728;
			
			// aapt resource value: 0x7f080009
			public const int homeListView = 2131230729;
			
			// aapt resource value: 0x7f08000a
			public const int iconInspectionCloud = 2131230730;
			
			// aapt resource value: 0x7f08000b
			public const int imageViewPhoto = 2131230731;
			
			// aapt resource value: 0x7f08000c
			public const int imgItemSelectedIndicator = 2131230732;
			
			// aapt resource value: 0x7f08000d
			public const int itemListItems = 2131230733;
			
			// aapt resource value: 0x7f08000e
			public const int itemNoteAndPhotoCountDisplay = 2131230734;
			
			// aapt resource value: 0x7f08000f
			public const int listView = 2131230735;
			
			// aapt resource value: 0x7f080010
			public const int loginbutton = 2131230736;
			
			// aapt resource value: 0x7f080011
			public const int logoImageView = 2131230737;
			
			// aapt resource value: 0x7f080012
			public const int menu_item_downloadwo = 2131230738;
			
			// aapt resource value: 0x7f080013
			public const int menu_item_get_templates = 2131230739;
			
			// aapt resource value: 0x7f080014
			public const int menu_item_nav = 2131230740;
			
			// aapt resource value: 0x7f080015
			public const int menu_item_pay_invoice = 2131230741;
			
			// aapt resource value: 0x7f080016
			public const int menu_item_previewpdf = 2131230742;
			
			// aapt resource value: 0x7f080017
			public const int menu_item_push_syncNow = 2131230743;
			
			// aapt resource value: 0x7f080018
			public const int menu_item_search = 2131230744;
			
			// aapt resource value: 0x7f080019
			public const int menu_item_set_title_page_photo = 2131230745;
			
			// aapt resource value: 0x7f08001a
			public const int menu_item_speedwrite = 2131230746;
			
			// aapt resource value: 0x7f08001b
			public const int menuitem_htmllogging = 2131230747;
			
			// aapt resource value: 0x7f08001c
			public const int menuitem_nav_autosync = 2131230748;
			
			// aapt resource value: 0x7f08001d
			public const int menuitem_printdocument = 2131230749;
			
			// aapt resource value: 0x7f08001e
			public const int menuitem_refresh2 = 2131230750;
			
			// aapt resource value: 0x7f08001f
			public const int menuitem_sendemail = 2131230751;
			
			// aapt resource value: 0x7f080020
			public const int menuitem_sentdata = 2131230752;
			
			// aapt resource value: 0x7f080021
			public const int menuitem_sync = 2131230753;
			
			// aapt resource value: 0x7f080022
			public const int message = 2131230754;
			
			// aapt resource value: 0x7f080023
			public const int nextButton = 2131230755;
			
			// aapt resource value: 0x7f080024
			public const int nodeDisplayText = 2131230756;
			
			// aapt resource value: 0x7f080025
			public const int nodeSubText = 2131230757;
			
			// aapt resource value: 0x7f080026
			public const int noteEditAddToBottomLine = 2131230758;
			
			// aapt resource value: 0x7f080027
			public const int noteEditCost = 2131230759;
			
			// aapt resource value: 0x7f080028
			public const int noteEditDeleteButton = 2131230760;
			
			// aapt resource value: 0x7f080029
			public const int noteEditGalleryButton = 2131230761;
			
			// aapt resource value: 0x7f08002a
			public const int noteEditImplications = 2131230762;
			
			// aapt resource value: 0x7f08002b
			public const int noteEditItemName = 2131230763;
			
			// aapt resource value: 0x7f08002c
			public const int noteEditLocation = 2131230764;
			
			// aapt resource value: 0x7f08002d
			public const int noteEditModelNumber = 2131230765;
			
			// aapt resource value: 0x7f08002e
			public const int noteEditNote = 2131230766;
			
			// aapt resource value: 0x7f08002f
			public const int noteEditPhotoButton = 2131230767;
			
			// aapt resource value: 0x7f080030
			public const int noteEditPhotoCount = 2131230768;
			
			// aapt resource value: 0x7f080031
			public const int noteEditSaveButton = 2131230769;
			
			// aapt resource value: 0x7f080032
			public const int noteEditSerialNumber = 2131230770;
			
			// aapt resource value: 0x7f080033
			public const int noteEditTask = 2131230771;
			
			// aapt resource value: 0x7f080034
			public const int noteEditTime = 2131230772;
			
			// aapt resource value: 0x7f080035
			public const int password = 2131230773;
			
			// aapt resource value: 0x7f080036
			public const int pointerButton = 2131230774;
			
			// aapt resource value: 0x7f080037
			public const int pointerSizeButton = 2131230775;
			
			// aapt resource value: 0x7f080038
			public const int recommendationSaveToBottomLineCheckbox = 2131230776;
			
			// aapt resource value: 0x7f080039
			public const int recommendationTimeCost1 = 2131230777;
			
			// aapt resource value: 0x7f08003a
			public const int recommendationTimeCost2 = 2131230778;
			
			// aapt resource value: 0x7f08003b
			public const int recommendationTimeLoc1 = 2131230779;
			
			// aapt resource value: 0x7f08003c
			public const int recommendationTimeLoc2 = 2131230780;
			
			// aapt resource value: 0x7f08003d
			public const int recommendationTimeLoc3 = 2131230781;
			
			// aapt resource value: 0x7f08003e
			public const int recommendationTimeTask = 2131230782;
			
			// aapt resource value: 0x7f08003f
			public const int recommendationTimeType = 2131230783;
			
			// aapt resource value: 0x7f080040
			public const int RWSearchAllItemsListItem_Display = 2131230784;
			
			// aapt resource value: 0x7f080041
			public const int RWSpeedWrite_ContinueBtn = 2131230785;
			
			// aapt resource value: 0x7f080042
			public const int RWSpeedWrite_CurrentPositionLbl = 2131230786;
			
			// aapt resource value: 0x7f080043
			public const int RWSpeedWrite_MissingCountLbl = 2131230787;
			
			// aapt resource value: 0x7f080044
			public const int RWSpeedWrite_NextBtn = 2131230788;
			
			// aapt resource value: 0x7f080045
			public const int RWSpeedWrite_PrevBtn = 2131230789;
			
			// aapt resource value: 0x7f080046
			public const int RWSpeedWrite_SelectedItemsList = 2131230790;
			
			// aapt resource value: 0x7f080047
			public const int saveAndCloseButton = 2131230791;
			
			// aapt resource value: 0x7f080048
			public const int saveToDiskButton = 2131230792;
			
			// aapt resource value: 0x7f080049
			public const int searchText = 2131230793;
			
			// aapt resource value: 0x7f08004a
			public const int searchTextVoiceImageViewButton = 2131230794;
			
			// aapt resource value: 0x7f08004b
			public const int startTime = 2131230795;
			
			// aapt resource value: 0x7f08004c
			public const int templateListView = 2131230796;
			
			// aapt resource value: 0x7f08004d
			public const int text1 = 2131230797;
			
			// aapt resource value: 0x7f08004e
			public const int textInspectionDescription = 2131230798;
			
			// aapt resource value: 0x7f08004f
			public const int titlebarCatClass = 2131230799;
			
			// aapt resource value: 0x7f080050
			public const int txt_notedefheader = 2131230800;
			
			// aapt resource value: 0x7f080051
			public const int username = 2131230801;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id()
			{
			}
		}
		
		public partial class Layout
		{
			
			// aapt resource value: 0x7f0b0000
			public const int annotate_photo_editor = 2131427328;
			
			// aapt resource value: 0x7f0b0001
			public const int category_list_row_item = 2131427329;
			
			// aapt resource value: 0x7f0b0002
			public const int download_progress_dialog = 2131427330;
			
			// aapt resource value: 0x7f0b0003
			public const int Home = 2131427331;
			
			// aapt resource value: 0x7f0b0004
			public const int list = 2131427332;
			
			// aapt resource value: 0x7f0b0005
			public const int list_item_home = 2131427333;
			
			// aapt resource value: 0x7f0b0006
			public const int ListItemViewForItemRow = 2131427334;
			
			// aapt resource value: 0x7f0b0007
			public const int login = 2131427335;
			
			// aapt resource value: 0x7f0b0008
			public const int node_list_row_item = 2131427336;
			
			// aapt resource value: 0x7f0b0009
			public const int RecoWizardActivity = 2131427337;
			
			// aapt resource value: 0x7f0b000a
			public const int RWApplyTemplateList = 2131427338;
			
			// aapt resource value: 0x7f0b000b
			public const int RWNavItemList = 2131427339;
			
			// aapt resource value: 0x7f0b000c
			public const int RWNavList = 2131427340;
			
			// aapt resource value: 0x7f0b000d
			public const int RWNoteEdit = 2131427341;
			
			// aapt resource value: 0x7f0b000e
			public const int RWSearchAllItemsListItem = 2131427342;
			
			// aapt resource value: 0x7f0b000f
			public const int RWSpeedWrite = 2131427343;
			
			// aapt resource value: 0x7f0b0010
			public const int SearchAllItems = 2131427344;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public partial class Menu
		{
			
			// aapt resource value: 0x7f0c0000
			public const int home_menu = 2131492864;
			
			// aapt resource value: 0x7f0c0001
			public const int RWBaseMenu = 2131492865;
			
			static Menu()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu()
			{
			}
		}
		
		public class String {
			
			// aapt resource value: 0x7f0e00b1
			public const int abc_action_bar_home_description = 2131558577;
			
			// aapt resource value: 0x7f0e00b2
			public const int abc_action_bar_up_description = 2131558578;
			
			// aapt resource value: 0x7f0e00b3
			public const int abc_action_menu_overflow_description = 2131558579;
			
			// aapt resource value: 0x7f0e00b4
			public const int abc_action_mode_done = 2131558580;
			
			// aapt resource value: 0x7f0e00b6
			public const int abc_activitychooserview_choose_application = 2131558582;
			
			// aapt resource value: 0x7f0e00b5
			public const int abc_activity_chooser_view_see_all = 2131558581;
			
			// aapt resource value: 0x7f0e00b7
			public const int abc_capital_off = 2131558583;
			
			// aapt resource value: 0x7f0e00b8
			public const int abc_capital_on = 2131558584;
			
			// aapt resource value: 0x7f0e00b9
			public const int abc_font_family_body_1_material = 2131558585;
			
			// aapt resource value: 0x7f0e00ba
			public const int abc_font_family_body_2_material = 2131558586;
			
			// aapt resource value: 0x7f0e00bb
			public const int abc_font_family_button_material = 2131558587;
			
			// aapt resource value: 0x7f0e00bc
			public const int abc_font_family_caption_material = 2131558588;
			
			// aapt resource value: 0x7f0e00bd
			public const int abc_font_family_display_1_material = 2131558589;
			
			// aapt resource value: 0x7f0e00be
			public const int abc_font_family_display_2_material = 2131558590;
			
			// aapt resource value: 0x7f0e00bf
			public const int abc_font_family_display_3_material = 2131558591;
			
			// aapt resource value: 0x7f0e00c0
			public const int abc_font_family_display_4_material = 2131558592;
			
			// aapt resource value: 0x7f0e00c1
			public const int abc_font_family_headline_material = 2131558593;
			
			// aapt resource value: 0x7f0e00c2
			public const int abc_font_family_menu_material = 2131558594;
			
			// aapt resource value: 0x7f0e00c3
			public const int abc_font_family_subhead_material = 2131558595;
			
			// aapt resource value: 0x7f0e00c4
			public const int abc_font_family_title_material = 2131558596;
			
			// aapt resource value: 0x7f0e00c5
			public const int abc_menu_alt_shortcut_label = 2131558597;
			
			// aapt resource value: 0x7f0e00c6
			public const int abc_menu_ctrl_shortcut_label = 2131558598;
			
			// aapt resource value: 0x7f0e00c7
			public const int abc_menu_delete_shortcut_label = 2131558599;
			
			// aapt resource value: 0x7f0e00c8
			public const int abc_menu_enter_shortcut_label = 2131558600;
			
			// aapt resource value: 0x7f0e00c9
			public const int abc_menu_function_shortcut_label = 2131558601;
			
			// aapt resource value: 0x7f0e00ca
			public const int abc_menu_meta_shortcut_label = 2131558602;
			
			// aapt resource value: 0x7f0e00cb
			public const int abc_menu_shift_shortcut_label = 2131558603;
			
			// aapt resource value: 0x7f0e00cc
			public const int abc_menu_space_shortcut_label = 2131558604;
			
			// aapt resource value: 0x7f0e00cd
			public const int abc_menu_sym_shortcut_label = 2131558605;
			
			// aapt resource value: 0x7f0e00ce
			public const int abc_prepend_shortcut_label = 2131558606;
			
			// aapt resource value: 0x7f0e00d0
			public const int abc_searchview_description_clear = 2131558608;
			
			// aapt resource value: 0x7f0e00d1
			public const int abc_searchview_description_query = 2131558609;
			
			// aapt resource value: 0x7f0e00d2
			public const int abc_searchview_description_search = 2131558610;
			
			// aapt resource value: 0x7f0e00d3
			public const int abc_searchview_description_submit = 2131558611;
			
			// aapt resource value: 0x7f0e00d4
			public const int abc_searchview_description_voice = 2131558612;
			
			// aapt resource value: 0x7f0e00cf
			public const int abc_search_hint = 2131558607;
			
			// aapt resource value: 0x7f0e00d5
			public const int abc_shareactionprovider_share_with = 2131558613;
			
			// aapt resource value: 0x7f0e00d6
			public const int abc_shareactionprovider_share_with_application = 2131558614;
			
			// aapt resource value: 0x7f0e00d7
			public const int abc_toolbar_collapse_description = 2131558615;
			
			// aapt resource value: 0x7f0e00ff
			public const int AddNewAndGallery = 2131624191;

			// aapt resource value: 0x7f0e0100
			public const int AddNewAndGalleryPlus = 2131624192;

			// aapt resource value: 0x7f0e0101
			public const int AddNewAndNormalEdit = 2131624193;

			// aapt resource value: 0x7f0e0102
			public const int AddNewAndPhoto = 2131624194;

			// aapt resource value: 0x7f0e0103
			public const int AddNewAndPlus = 2131624195;

			// aapt resource value: 0x7f0e0104
			public const int alert_dialog_no = 2131624196;

			// aapt resource value: 0x7f0e0105
			public const int alert_dialog_ok = 2131624197;

			// aapt resource value: 0x7f0e0106
			public const int alert_dialog_yes = 2131624198;

			// aapt resource value: 0x7f0e0107
			public const int all_items_complete = 2131624199;

			// aapt resource value: 0x7f0e00d8
			public const int appbar_scrolling_view_behavior = 2131558616;

			// aapt resource value: 0x7f0e0000
			public const int ApplicationName = 2131558400;

			// aapt resource value: 0x7f0e0001
			public const int ApplyingTemplate = 2131558401;

			// aapt resource value: 0x7f0e0002
			public const int AutoSyncProgress = 2131558402;

			// aapt resource value: 0x7f0e0003
			public const int BackToList = 2131558403;
			
			// aapt resource value: 0x7f0e0108
			public const int bad_sync_alert = 2131624200;

			// aapt resource value: 0x7f0e00d9
			public const int bottom_sheet_behavior = 2131558617;

			// aapt resource value: 0x7f0e000d
			public const int CameraBack = 2131558413;

			// aapt resource value: 0x7f0e000e
			public const int CameraPhotoPreview = 2131558414;

			// aapt resource value: 0x7f0e000f
			public const int CameraPreviewDialogCancel = 2131558415;

			// aapt resource value: 0x7f0e0010
			public const int CameraTakePicture = 2131558416;

			// aapt resource value: 0x7f0e0109
			public const int category_list_invalid_alert = 2131624201;

			// aapt resource value: 0x7f0e010a
			public const int category_list_invalid_button = 2131624202;

			// aapt resource value: 0x7f0e010b
			public const int category_list_update = 2131624203;

			// aapt resource value: 0x7f0e0004
			public const int CCInfoBillingAddressLabel = 2131558404;

			// aapt resource value: 0x7f0e0006
			public const int CCInfoCancel = 2131558406;

			// aapt resource value: 0x7f0e0007
			public const int CCInfoCardHolderNameLabel = 2131558407;

			// aapt resource value: 0x7f0e0005
			public const int CCInfoCCVLabel = 2131558405;

			// aapt resource value: 0x7f0e0008
			public const int CCInfoMonthExpiryLabel = 2131558408;

			// aapt resource value: 0x7f0e0009
			public const int CCInfoProcess = 2131558409;

			// aapt resource value: 0x7f0e000a
			public const int CCInfoTitleLabel = 2131558410;

			// aapt resource value: 0x7f0e000b
			public const int CCInfoYearExpiryLabel = 2131558411;

			// aapt resource value: 0x7f0e000c
			public const int CCInfoZipLabel = 2131558412;
			
			// aapt resource value: 0x7f0e00da
			public const int character_counter_content_description = 2131558618;
			
			// aapt resource value: 0x7f0e00db
			public const int character_counter_pattern = 2131558619;

			// aapt resource value: 0x7f0e0011
			public const int ChooseEmailProgIntent = 2131558417;

			// aapt resource value: 0x7f0e010c
			public const int contextmenu_addnewitemandchoosetemplateandgallery1 = 2131624204;

			// aapt resource value: 0x7f0e010d
			public const int contextmenu_addnewitemandchoosetemplateandgallery2 = 2131624205;

			// aapt resource value: 0x7f0e010e
			public const int contextmenu_addnewitemandfollowingphotos = 2131624206;

			// aapt resource value: 0x7f0e010f
			public const int contextmenu_addnewitemandselectfields = 2131624207;

			// aapt resource value: 0x7f0e0110
			public const int contextmenu_addnewitemandtakephoto = 2131624208;

			// aapt resource value: 0x7f0e0012
			public const int DefaultBlankNoteText = 2131558418;

			// aapt resource value: 0x7f0e0013
			public const int DeleteItemDialogNoButtonText = 2131558419;

			// aapt resource value: 0x7f0e0014
			public const int DeleteItemDialogText = 2131558420;

			// aapt resource value: 0x7f0e0015
			public const int DeleteItemDialogYesButtonText = 2131558421;

			// aapt resource value: 0x7f0e0016
			public const int DiskSpaceLowMsg = 2131558422;

			// aapt resource value: 0x7f0e0111
			public const int dlg_change_user_cancel = 2131624209;

			// aapt resource value: 0x7f0e0112
			public const int dlg_change_user_message = 2131624210;

			// aapt resource value: 0x7f0e0113
			public const int dlg_change_user_yes = 2131624211;

			// aapt resource value: 0x7f0e0114
			public const int dlg_diagnostic_cancel = 2131624212;

			// aapt resource value: 0x7f0e0115
			public const int dlg_diagnostic_message = 2131624213;

			// aapt resource value: 0x7f0e0116
			public const int dlg_diagnostic_yes = 2131624214;

			// aapt resource value: 0x7f0e0117
			public const int dlg_turn_off_mobile_html_message = 2131624215;

			// aapt resource value: 0x7f0e0118
			public const int dlg_turn_off_mobile_html_no = 2131624216;

			// aapt resource value: 0x7f0e0119
			public const int dlg_turn_off_mobile_html_yes = 2131624217;

			// aapt resource value: 0x7f0e011a
			public const int dlg_turn_off_sync_message = 2131624218;

			// aapt resource value: 0x7f0e011b
			public const int dlg_turn_off_sync_no = 2131624219;

			// aapt resource value: 0x7f0e011c
			public const int dlg_turn_off_sync_yes = 2131624220;

			// aapt resource value: 0x7f0e0017
			public const int EditItemMenuBackToMainNav = 2131558423;

			// aapt resource value: 0x7f0e0018
			public const int EditItemMenuPreview = 2131558424;

			// aapt resource value: 0x7f0e0019
			public const int EditItemMenuSearch = 2131558425;
			
			// aapt resource value: 0x7f0e011d
			public const int existing_photo = 2131624221;

			// aapt resource value: 0x7f0e00dc
			public const int fab_transformation_scrim_behavior = 2131558620;
			
			// aapt resource value: 0x7f0e00dd
			public const int fab_transformation_sheet_behavior = 2131558621;

			// aapt resource value: 0x7f0e011e
			public const int FilterText = 2131624222;

			// aapt resource value: 0x7f0e001a
			public const int GetTemplatesProgressDialogText = 2131558426;

			// aapt resource value: 0x7f0e001b
			public const int GoToLearner = 2131558427;
			
			// aapt resource value: 0x7f0e00de
			public const int hide_bottom_view_on_scroll_behavior = 2131558622;

			// aapt resource value: 0x7f0e001c
			public const int HomeMenuChangeUser = 2131558428;

			// aapt resource value: 0x7f0e011f
			public const int HomeMenuDataSent = 2131624223;

			// aapt resource value: 0x7f0e001d
			public const int HomeMenuRefresh = 2131558429;

			// aapt resource value: 0x7f0e001e
			public const int HomeMenuSendDiagnostic = 2131558430;

			// aapt resource value: 0x7f0e001f
			public const int HomeMenuSettings = 2131558431;

			// aapt resource value: 0x7f0e0020
			public const int HomeMenuSync = 2131558432;

			// aapt resource value: 0x7f0e0120
			public const int InitiatingSearchText = 2131624224;

			// aapt resource value: 0x7f0e0121
			public const int inspection_list_update = 2131624225;

			// aapt resource value: 0x7f0e0021
			public const int InspectionContextMenuBackToMainNav = 2131558433;

			// aapt resource value: 0x7f0e0022
			public const int InspectionContextMenuGlobalSearch = 2131558434;

			// aapt resource value: 0x7f0e0023
			public const int InspectionContextMenuInvoice = 2131558435;

			// aapt resource value: 0x7f0e0024
			public const int InspectionContextMenuPreview = 2131558436;

			// aapt resource value: 0x7f0e0025
			public const int InspectionContextMenuSetTitlePage = 2131558437;

			// aapt resource value: 0x7f0e0026
			public const int InspectionContextMenuSpeedWrite = 2131558438;

			// aapt resource value: 0x7f0e0027
			public const int InspectionContextMenuSync = 2131558439;

			// aapt resource value: 0x7f0e0028
			public const int InspectionContextMenuTemplates = 2131558440;

			// aapt resource value: 0x7f0e0029
			public const int InspectionContextMenuWorkOrder = 2131558441;

			// aapt resource value: 0x7f0e0122
			public const int invoice_confirmation_message = 2131624226;

			// aapt resource value: 0x7f0e0123
			public const int invoice_paid_in_full_message = 2131624227;

			// aapt resource value: 0x7f0e0124
			public const int invoice_total_zero_message = 2131624228;

			// aapt resource value: 0x7f0e0125
			public const int invoice_unavailable_message = 2131624229;

			// aapt resource value: 0x7f0e002a
			public const int ItemClickedPopupButtonGallery = 2131558442;

			// aapt resource value: 0x7f0e002b
			public const int ItemClickedPopupButtonGalleryPlus = 2131558443;

			// aapt resource value: 0x7f0e002c
			public const int ItemClickedPopupButtonNoteEdit = 2131558444;

			// aapt resource value: 0x7f0e002d
			public const int ItemClickedPopupButtonPhoto = 2131558445;

			// aapt resource value: 0x7f0e002e
			public const int ItemClickedPopupButtonPhotoPlus = 2131558446;

			// aapt resource value: 0x7f0e002f
			public const int ItemHowToEditHelpToastText = 2131558447;

			// aapt resource value: 0x7f0e0126
			public const int LargeCircleSize = 2131624230;

			// aapt resource value: 0x7f0e0030
			public const int LearnerHomeListItemRowSystemDetails = 2131558448;

			// aapt resource value: 0x7f0e0031
			public const int LearnerHomeMessageText = 2131558449;

			// aapt resource value: 0x7f0e0032
			public const int LearnerLoadingNodesProgressDialogText = 2131558450;

			// aapt resource value: 0x7f0e0033
			public const int LearnerLoadingPhotosProgressDialogText = 2131558451;

			// aapt resource value: 0x7f0e0034
			public const int LearnerMenuBackToHome = 2131558452;

			// aapt resource value: 0x7f0e0035
			public const int LearnerMenuGlobalSearch = 2131558453;

			// aapt resource value: 0x7f0e0036
			public const int LearnerMenuShowHelp = 2131558454;

			// aapt resource value: 0x7f0e0037
			public const int LearnerMenuSwitchToHorizonMobile = 2131558455;

			// aapt resource value: 0x7f0e0038
			public const int LearnerNoNotesForEduPhotoText = 2131558456;

			// aapt resource value: 0x7f0e0039
			public const int LearnerPopupPhotoAttrib = 2131558457;

			// aapt resource value: 0x7f0e003a
			public const int LearnerPopupSuggestedWordingText = 2131558458;

			// aapt resource value: 0x7f0e003b
			public const int LearnerSearchDefectLoadingHintPrompt = 2131558459;

			// aapt resource value: 0x7f0e003c
			public const int LearnerSearchDefectTextPrompt = 2131558460;

			// aapt resource value: 0x7f0e003d
			public const int LearnerSearchDefectVoicePrompt = 2131558461;

			// aapt resource value: 0x7f0e003e
			public const int LearnerSearchItemTextPrompt = 2131558462;

			// aapt resource value: 0x7f0e003f
			public const int LearnerSearchItemVoicePrompt = 2131558463;

			// aapt resource value: 0x7f0e0040
			public const int LearnerTypicalItemListEntryText = 2131558464;

			// aapt resource value: 0x7f0e0041
			public const int LearnerViewingEduPhotoXofX = 2131558465;

			// aapt resource value: 0x7f0e0127
			public const int loading = 2131624231;

			// aapt resource value: 0x7f0e0128
			public const int loading_invoice = 2131624232;

			// aapt resource value: 0x7f0e0129
			public const int loading_payment_processor = 2131624233;

			// aapt resource value: 0x7f0e012a
			public const int loading_template_list = 2131624234;

			// aapt resource value: 0x7f0e012b
			public const int logging_off = 2131624235;

			// aapt resource value: 0x7f0e012c
			public const int logging_on = 2131624236;

			// aapt resource value: 0x7f0e012d
			public const int login_authenticating = 2131624237;

			// aapt resource value: 0x7f0e0042
			public const int LoginProgressDialogText = 2131558466;

			// aapt resource value: 0x7f0e0043
			public const int MainCategoryDnldFailedCloseButton = 2131558467;

			// aapt resource value: 0x7f0e0044
			public const int MainCategoryDnldFailedToFinishProperly = 2131558468;

			// aapt resource value: 0x7f0e0045
			public const int MainCategoryDnldProgressDialogText = 2131558469;

			// aapt resource value: 0x7f0e0046
			public const int MainChangeUserDialogNoButtonText = 2131558470;

			// aapt resource value: 0x7f0e0047
			public const int MainChangeUserDialogText = 2131558471;

			// aapt resource value: 0x7f0e0048
			public const int MainChangeUserDialogYesButtonText = 2131558472;

			// aapt resource value: 0x7f0e0049
			public const int MainLoginLoginButton = 2131558473;

			// aapt resource value: 0x7f0e004a
			public const int MainLoginPasswordLabel = 2131558474;

			// aapt resource value: 0x7f0e004b
			public const int MainLoginSettingsButton = 2131558475;

			// aapt resource value: 0x7f0e004c
			public const int MainLoginTitleLabel = 2131558476;

			// aapt resource value: 0x7f0e004d
			public const int MainLoginUsernameLabel = 2131558477;
			
			// aapt resource value: 0x7f0e004e
			public const int MainProgressDialogText = 2131558478;
			
			// aapt resource value: 0x7f0e004f
			public const int MainProgressDialogTitle = 2131558479;
			
			// aapt resource value: 0x7f0e0050
			public const int MainRefreshButton = 2131558480;
			
			// aapt resource value: 0x7f0e0051
			public const int MainSendDiagnosticDialogText = 2131558481;
			
			// aapt resource value: 0x7f0e0052
			public const int MainSendDiagnosticNoButtonText = 2131558482;
			
			// aapt resource value: 0x7f0e0053
			public const int MainSendDiagnosticYesButtonText = 2131558483;
			
			// aapt resource value: 0x7f0e0054
			public const int MainSettingsDialogTitle = 2131558484;
			
			// aapt resource value: 0x7f0e0055
			public const int MainSettingsSaveButton = 2131558485;
			
			// aapt resource value: 0x7f0e0056
			public const int MainSyncProgressDialogText = 2131558486;
			
			// aapt resource value: 0x7f0e00df
			public const int mr_button_content_description = 2131558623;
			
			// aapt resource value: 0x7f0e00e0
			public const int mr_cast_button_connected = 2131558624;
			
			// aapt resource value: 0x7f0e00e1
			public const int mr_cast_button_connecting = 2131558625;
			
			// aapt resource value: 0x7f0e00e2
			public const int mr_cast_button_disconnected = 2131558626;
			
			// aapt resource value: 0x7f0e00e3
			public const int mr_cast_dialog_title_view_placeholder = 2131558627;
			
			// aapt resource value: 0x7f0e00e4
			public const int mr_chooser_searching = 2131558628;
			
			// aapt resource value: 0x7f0e00e5
			public const int mr_chooser_title = 2131558629;
			
			// aapt resource value: 0x7f0e00e6
			public const int mr_controller_album_art = 2131558630;
			
			// aapt resource value: 0x7f0e00e7
			public const int mr_controller_casting_screen = 2131558631;
			
			// aapt resource value: 0x7f0e00e8
			public const int mr_controller_close_description = 2131558632;
			
			// aapt resource value: 0x7f0e00e9
			public const int mr_controller_collapse_group = 2131558633;
			
			// aapt resource value: 0x7f0e00ea
			public const int mr_controller_disconnect = 2131558634;
			
			// aapt resource value: 0x7f0e00eb
			public const int mr_controller_expand_group = 2131558635;
			
			// aapt resource value: 0x7f0e00ec
			public const int mr_controller_no_info_available = 2131558636;
			
			// aapt resource value: 0x7f0e00ed
			public const int mr_controller_no_media_selected = 2131558637;
			
			// aapt resource value: 0x7f0e00ee
			public const int mr_controller_pause = 2131558638;
			
			// aapt resource value: 0x7f0e00ef
			public const int mr_controller_play = 2131558639;
			
			// aapt resource value: 0x7f0e00f0
			public const int mr_controller_stop = 2131558640;
			
			// aapt resource value: 0x7f0e00f1
			public const int mr_controller_stop_casting = 2131558641;
			
			// aapt resource value: 0x7f0e00f2
			public const int mr_controller_volume_slider = 2131558642;
			
			// aapt resource value: 0x7f0e00f3
			public const int mr_dialog_device_header = 2131558643;
			
			// aapt resource value: 0x7f0e00f4
			public const int mr_dialog_route_header = 2131558644;
			
			// aapt resource value: 0x7f0e00f5
			public const int mr_system_route_name = 2131558645;
			
			// aapt resource value: 0x7f0e00f6
			public const int mr_user_route_category_name = 2131558646;
			
			// aapt resource value: 0x7f0e00f7
			public const int mtrl_chip_close_icon_content_description = 2131558647;

			// aapt resource value: 0x7f0e012e
			public const int navigateHelpMessage = 2131624238;

			// aapt resource value: 0x7f0e0057
			public const int NavigateSystemAndClassificationHelpToastText = 2131558487;

			// aapt resource value: 0x7f0e012f
			public const int network_unavailable_message = 2131624239;

			// aapt resource value: 0x7f0e0130
			public const int new_photo = 2131624240;

			// aapt resource value: 0x7f0e0131
			public const int no_template_list_message = 2131624241;

			// aapt resource value: 0x7f0e0058
			public const int NoTemplateItemsApplied = 2131558488;

			// aapt resource value: 0x7f0e0059
			public const int NoTemplatesAvailable = 2131558489;

			// aapt resource value: 0x7f0e005a
			public const int NodeDetailInstructionText = 2131558490;

			// aapt resource value: 0x7f0e005b
			public const int NoteEditAddToBottomLine = 2131558491;

			// aapt resource value: 0x7f0e005c
			public const int NoteEditCondition = 2131558492;

			// aapt resource value: 0x7f0e005d
			public const int NoteEditConditionText = 2131558493;

			// aapt resource value: 0x7f0e005e
			public const int NoteEditCost = 2131558494;

			// aapt resource value: 0x7f0e005f
			public const int NoteEditDeleteButton = 2131558495;

			// aapt resource value: 0x7f0e0060
			public const int NoteEditGalleryHelpToastText = 2131558496;

			// aapt resource value: 0x7f0e0061
			public const int NoteEditImplicationsText = 2131558497;

			// aapt resource value: 0x7f0e0062
			public const int NoteEditItemTemplateText = 2131558498;

			// aapt resource value: 0x7f0e0063
			public const int NoteEditLocation = 2131558499;

			// aapt resource value: 0x7f0e0064
			public const int NoteEditModelNumber = 2131558500;

			// aapt resource value: 0x7f0e0065
			public const int NoteEditNoteText = 2131558501;

			// aapt resource value: 0x7f0e0066
			public const int NoteEditPhotoButton = 2131558502;

			// aapt resource value: 0x7f0e0067
			public const int NoteEditPhotoPlusButton = 2131558503;

			// aapt resource value: 0x7f0e0068
			public const int NoteEditSaveButton = 2131558504;

			// aapt resource value: 0x7f0e0069
			public const int NoteEditSerialNumber = 2131558505;

			// aapt resource value: 0x7f0e006a
			public const int NoteEditTask = 2131558506;

			// aapt resource value: 0x7f0e006b
			public const int NoteEditTime = 2131558507;

			// aapt resource value: 0x7f0e006c
			public const int NoteEditUrlText = 2131558508;

			// aapt resource value: 0x7f0e006d
			public const int NotificationFailedSyncFileUpload = 2131558509;

			// aapt resource value: 0x7f0e006e
			public const int NotificationTitle = 2131558510;

			// aapt resource value: 0x7f0e006f
			public const int OkayButton = 2131558511;

			// aapt resource value: 0x7f0e0132
			public const int online_payment_unavailable_message = 2131624242;

			// aapt resource value: 0x7f0e00f8
			public const int password_toggle_content_description = 2131558648;

			// aapt resource value: 0x7f0e00f9
			public const int path_password_eye = 2131558649;

			// aapt resource value: 0x7f0e00fa
			public const int path_password_eye_mask_strike_through = 2131558650;

			// aapt resource value: 0x7f0e00fb
			public const int path_password_eye_mask_visible = 2131558651;

			// aapt resource value: 0x7f0e00fc
			public const int path_password_strike_through = 2131558652;

			// aapt resource value: 0x7f0e0133
			public const int pay_invoice = 2131624243;

			// aapt resource value: 0x7f0e0070
			public const int PayInvoiceDialogErrorGettingInvoiceInfo = 2131558512;

			// aapt resource value: 0x7f0e0071
			public const int PayInvoiceDialogInvalidOnlinePaymentSettings = 2131558513;

			// aapt resource value: 0x7f0e0072
			public const int PayInvoiceDialogInvoicePaidInFull = 2131558514;

			// aapt resource value: 0x7f0e0073
			public const int PayInvoiceDialogMsg = 2131558515;

			// aapt resource value: 0x7f0e0074
			public const int PayInvoiceDialogNo = 2131558516;

			// aapt resource value: 0x7f0e0075
			public const int PayInvoiceDialogOkay = 2131558517;

			// aapt resource value: 0x7f0e0076
			public const int PayInvoiceDialogTitle = 2131558518;

			// aapt resource value: 0x7f0e0077
			public const int PayInvoiceDialogYes = 2131558519;

			// aapt resource value: 0x7f0e0078
			public const int PayInvoiceDialogZeroTotalDue = 2131558520;

			// aapt resource value: 0x7f0e0079
			public const int PayInvoiceProcessingProgressDialogText = 2131558521;

			// aapt resource value: 0x7f0e007a
			public const int PayInvoiceProgressDialogText = 2131558522;

			// aapt resource value: 0x7f0e007b
			public const int PayInvoiceResultDialogOkay = 2131558523;

			// aapt resource value: 0x7f0e007c
			public const int PayInvoiceResultDialogTitle = 2131558524;

			// aapt resource value: 0x7f0e0134
			public const int photo_failed_to_set_as_title_page_photo = 2131624244;

			// aapt resource value: 0x7f0e0135
			public const int photo_set_as_title_page_photo = 2131624245;

			// aapt resource value: 0x7f0e007d
			public const int PhotoEditClearButton = 2131558525;

			// aapt resource value: 0x7f0e007e
			public const int PhotoEditLargeButton = 2131558526;

			// aapt resource value: 0x7f0e007f
			public const int PhotoEditRedButton = 2131558527;

			// aapt resource value: 0x7f0e0080
			public const int PhotoEditSaveButton = 2131558528;

			// aapt resource value: 0x7f0e0081
			public const int PhotoEditSmallButton = 2131558529;

			// aapt resource value: 0x7f0e0082
			public const int PhotoEditWhiteButton = 2131558530;

			// aapt resource value: 0x7f0e0083
			public const int PhotoResolutionTooLowNoteEdit = 2131558531;

			// aapt resource value: 0x7f0e0084
			public const int PhotoResolutionTooLowOkayButtonNoteEdit = 2131558532;

			// aapt resource value: 0x7f0e0085
			public const int PhotoUploadProgressDialogText = 2131558533;

			// aapt resource value: 0x7f0e0136
			public const int recommendationDefaultNote = 2131624246;

			// aapt resource value: 0x7f0e0137
			public const int RedCircleColor = 2131624247;

			// aapt resource value: 0x7f0e0086
			public const int RWSearchItemsLoadingHintPrompt = 2131558534;

			// aapt resource value: 0x7f0e0087
			public const int RecoWizCost2Prompt = 2131558535;

			// aapt resource value: 0x7f0e0088
			public const int RecoWizCostPrompt = 2131558536;

			// aapt resource value: 0x7f0e0089
			public const int RecoWizDirectionPrompt = 2131558537;

			// aapt resource value: 0x7f0e008a
			public const int RecoWizFloorLevelPrompt = 2131558538;

			// aapt resource value: 0x7f0e008b
			public const int RecoWizRoomPrompt = 2131558539;

			// aapt resource value: 0x7f0e008c
			public const int RecoWizTaskPrompt = 2131558540;

			// aapt resource value: 0x7f0e008d
			public const int RecoWizTimePrompt = 2131558541;

			// aapt resource value: 0x7f0e008e
			public const int RecoWizardNextButton = 2131558542;

			// aapt resource value: 0x7f0e008f
			public const int RecoWizardSaveAndCloseButton = 2131558543;
			
			// aapt resource value: 0x7f0e0138
			public const int RWSpeedWrite_RemainingItemLbl = 2131624248;

			// aapt resource value: 0x7f0e0139
			public const int RWSpeedWrite_RemainingItemsLbl = 2131624249;

			// aapt resource value: 0x7f0e00fd
			public const int search_menu_title = 2131558653;

			// aapt resource value: 0x7f0e013a
			public const int SearchItemsListTitle = 2131624250;

			// aapt resource value: 0x7f0e0090
			public const int SearchTitle = 2131558544;

			// aapt resource value: 0x7f0e0091
			public const int SearchTitleMatchesFormat = 2131558545;

			// aapt resource value: 0x7f0e013b
			public const int select_take_or_pick_new_title_photo = 2131624251;

			// aapt resource value: 0x7f0e013c
			public const int SmallCircleSize = 2131624252;

			// aapt resource value: 0x7f0e013d
			public const int SpeakYourSearch = 2131624253;

			// aapt resource value: 0x7f0e0092
			public const int SpeedWriteAutoAdvanceOffButton = 2131558546;

			// aapt resource value: 0x7f0e0093
			public const int SpeedWriteAutoAdvanceOnButton = 2131558547;

			// aapt resource value: 0x7f0e0094
			public const int SpeedWriteItemsRemainingFormat = 2131558548;

			// aapt resource value: 0x7f0e0095
			public const int SpeedWriteNextButton = 2131558549;

			// aapt resource value: 0x7f0e0096
			public const int SpeedWriteNoMissingItems = 2131558550;

			// aapt resource value: 0x7f0e0097
			public const int SpeedWriteOneItemRemainingFormat = 2131558551;

			// aapt resource value: 0x7f0e0098
			public const int SpeedWritePrevButton = 2131558552;

			// aapt resource value: 0x7f0e0099
			public const int SpeedWriteTitle = 2131558553;
			
			// aapt resource value: 0x7f0e00fe
			public const int status_bar_notification_info_overflow = 2131558654;

			// aapt resource value: 0x7f0e013e
			public const int sync_error_message = 2131624254;

			// aapt resource value: 0x7f0e013f
			public const int sync_error_title = 2131624255;

			// aapt resource value: 0x7f0e0140
			public const int sync_fail_message = 2131624256;

			// aapt resource value: 0x7f0e0141
			public const int sync_failed_message = 2131624257;

			// aapt resource value: 0x7f0e0142
			public const int sync_failed_text = 2131624258;

			// aapt resource value: 0x7f0e0143
			public const int sync_failed_title = 2131624259;

			// aapt resource value: 0x7f0e0144
			public const int sync_off = 2131624260;

			// aapt resource value: 0x7f0e0145
			public const int sync_on = 2131624261;

			// aapt resource value: 0x7f0e0146
			public const int sync_started = 2131624262;

			// aapt resource value: 0x7f0e009a
			public const int TakePicture = 2131558554;

			// aapt resource value: 0x7f0e009b
			public const int TemplateAlreadyApplied = 2131558555;

			// aapt resource value: 0x7f0e009c
			public const int TitlePageDialogFailedText = 2131558556;

			// aapt resource value: 0x7f0e009d
			public const int TitlePageDialogOkay = 2131558557;

			// aapt resource value: 0x7f0e009e
			public const int TitlePageDialogText = 2131558558;

			// aapt resource value: 0x7f0e009f
			public const int TitlePageDialogTitle = 2131558559;

			// aapt resource value: 0x7f0e00a0
			public const int TitlePageSelectCameraButton = 2131558560;

			// aapt resource value: 0x7f0e00a1
			public const int TitlePageSelectGalleryButton = 2131558561;

			// aapt resource value: 0x7f0e00a2
			public const int TitlePageSelectSourceDialogTitle = 2131558562;

			// aapt resource value: 0x7f0e0147
			public const int toast_itemClickHelp = 2131624263;

			// aapt resource value: 0x7f0e00a3
			public const int ToastFailedSyncErrorMsg = 2131558563;

			// aapt resource value: 0x7f0e00a4
			public const int ToastFailedSyncFileUpload = 2131558564;

			// aapt resource value: 0x7f0e00a5
			public const int ToastOperationRequiresAnInternetConnection = 2131558565;

			// aapt resource value: 0x7f0e00a6
			public const int TotalTemplateItemsApplied = 2131558566;

			// aapt resource value: 0x7f0e00a7
			public const int TurnOffAutoSyncDialogNoButtonText = 2131558567;

			// aapt resource value: 0x7f0e00a8
			public const int TurnOffAutoSyncDialogText = 2131558568;

			// aapt resource value: 0x7f0e00a9
			public const int TurnOffAutoSyncDialogYesButtonText = 2131558569;

			// aapt resource value: 0x7f0e00aa
			public const int TurnOffHtmlLoggingDialogNoButtonText = 2131558570;

			// aapt resource value: 0x7f0e00ab
			public const int TurnOffHtmlLoggingDialogText = 2131558571;

			// aapt resource value: 0x7f0e00ac
			public const int TurnOffHtmlLoggingDialogYesButtonText = 2131558572;

			// aapt resource value: 0x7f0e00ad
			public const int UseAutoSyncOff = 2131558573;

			// aapt resource value: 0x7f0e00ae
			public const int UseAutoSyncOn = 2131558574;

			// aapt resource value: 0x7f0e00af
			public const int UseMobileLoggingOff = 2131558575;

			// aapt resource value: 0x7f0e00b0
			public const int UseMobileLoggingOn = 2131558576;

			// aapt resource value: 0x7f0e0148
			public const int WhiteCircleColor = 2131624264;
            static String()
            {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private String()
            {
            }
        }
    }
}
#pragma warning restore 1591
