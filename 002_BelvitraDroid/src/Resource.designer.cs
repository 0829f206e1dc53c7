#pragma warning disable 1591

namespace Belvitra.Droid
{
	/// <summary>
	///  All resources in Belvitra.Droid
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		public partial class Animation
		{
			
			// aapt resource value: 0x7F010000
			public const int animationSlideInLeft = 2130771968;

			// aapt resource value: 0x7F010001
			public const int animationSlideInRight = 2130771969;

			// aapt resource value: 0x7F010002
			public const int animationSlideOutLeft = 2130771970;

			// aapt resource value: 0x7F010003
			public const int animationSlideOutRight = 2130771971;
			
			static Animation()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Animation()
			{
			}
		}
		
		public partial class Drawable
		{
			
			// aapt resource value: 0x7F020000
			public const int ic_launcher_foreground = 2130837504;
			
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
			
			// aapt resource value: 0x7F030000
			public const int BusesRv = 2130903040;

			// aapt resource value: 0x7F030001
			public const int EndPointRv = 2130903041;

			// aapt resource value: 0x7F030002
			public const int RouteDetailsRv = 2130903042;

			// aapt resource value: 0x7F030003
			public const int StartPointRv = 2130903043;

			// aapt resource value: 0x7F030004
			public const int StopsRv = 2130903044;

			// aapt resource value: 0x7F030005
			public const int arrivalMetrics = 2130903045;

			// aapt resource value: 0x7F030006
			public const int clear_cache = 2130903046;

			// aapt resource value: 0x7F030007
			public const int container = 2130903047;

			// aapt resource value: 0x7F030008
			public const int description = 2130903048;

			// aapt resource value: 0x7F030009
			public const int descriptionWebView = 2130903049;

			// aapt resource value: 0x7F03000A
			public const int drawer_layout = 2130903050;

			// aapt resource value: 0x7F03000B
			public const int exportButton = 2130903051;

			// aapt resource value: 0x7F03000C
			public const int fastScrollBar = 2130903052;

			// aapt resource value: 0x7F03000D
			public const int favoriteLinesRv = 2130903053;

			// aapt resource value: 0x7F03000E
			public const int favoriteStopsRv = 2130903054;

			// aapt resource value: 0x7F03000F
			public const int favoritesButton = 2130903055;

			// aapt resource value: 0x7F030010
			public const int favoritesDialogFab = 2130903056;

			// aapt resource value: 0x7F030011
			public const int importButton = 2130903057;

			// aapt resource value: 0x7F030012
			public const int isSelected = 2130903058;

			// aapt resource value: 0x7F030013
			public const int languageSpinner = 2130903059;

			// aapt resource value: 0x7F030014
			public const int lastUpdated = 2130903060;

			// aapt resource value: 0x7F030015
			public const int lineArrival = 2130903061;

			// aapt resource value: 0x7F030016
			public const int linesRv = 2130903062;

			// aapt resource value: 0x7F030017
			public const int markdownWebView = 2130903063;

			// aapt resource value: 0x7F030018
			public const int modify_logo = 2130903064;

			// aapt resource value: 0x7F030019
			public const int myToolbar = 2130903065;

			// aapt resource value: 0x7F03001A
			public const int nav_view = 2130903066;

			// aapt resource value: 0x7F03001B
			public const int oasa_news = 2130903067;

			// aapt resource value: 0x7F03001C
			public const int openMap = 2130903068;

			// aapt resource value: 0x7F03001D
			public const int opensource_developers = 2130903069;

			// aapt resource value: 0x7F03001E
			public const int rate = 2130903070;

			// aapt resource value: 0x7F03001F
			public const int routeDescription = 2130903071;

			// aapt resource value: 0x7F030020
			public const int settings = 2130903072;

			// aapt resource value: 0x7F030021
			public const int sliding_tabs = 2130903073;

			// aapt resource value: 0x7F030022
			public const int spinner = 2130903074;

			// aapt resource value: 0x7F030023
			public const int stime = 2130903075;

			// aapt resource value: 0x7F030024
			public const int strike_calendar = 2130903076;

			// aapt resource value: 0x7F030025
			public const int textViewSuggestion = 2130903077;

			// aapt resource value: 0x7F030026
			public const int trip_planner = 2130903078;

			// aapt resource value: 0x7F030027
			public const int upgrade = 2130903079;

			// aapt resource value: 0x7F030028
			public const int version = 2130903080;

			// aapt resource value: 0x7F030029
			public const int viewpager = 2130903081;
			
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
			
			// aapt resource value: 0x7F040000
			public const int SearchResult = 2130968576;

			// aapt resource value: 0x7F040001
			public const int Shell = 2130968577;

			// aapt resource value: 0x7F040002
			public const int busdetails_item = 2130968578;

			// aapt resource value: 0x7F040003
			public const int favorites_dialog = 2130968579;

			// aapt resource value: 0x7F040004
			public const int home_view = 2130968580;

			// aapt resource value: 0x7F040005
			public const int line_fragment_layout = 2130968581;

			// aapt resource value: 0x7F040006
			public const int line_timetable_fragment_layout = 2130968582;

			// aapt resource value: 0x7F040007
			public const int line_view_layout = 2130968583;

			// aapt resource value: 0x7F040008
			public const int route_list_item = 2130968584;

			// aapt resource value: 0x7F040009
			public const int settings_changelog_layout = 2130968585;

			// aapt resource value: 0x7F04000A
			public const int settings_general_layout = 2130968586;

			// aapt resource value: 0x7F04000B
			public const int settings_view_layout = 2130968587;

			// aapt resource value: 0x7F04000C
			public const int shceduleday_item = 2130968588;

			// aapt resource value: 0x7F04000D
			public const int simple_list_item = 2130968589;

			// aapt resource value: 0x7F04000E
			public const int station_details_view = 2130968590;
			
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
			
			// aapt resource value: 0x7F050000
			public const int drawer_menu = 2131034112;
			
			static Menu()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu()
			{
			}
		}
		
		public partial class String
		{
			
			// aapt resource value: 0x7F060000
			public const int app_name = 2131099648;

			// aapt resource value: 0x7F060001
			public const int changelog = 2131099649;

			// aapt resource value: 0x7F060002
			public const int clear_cache = 2131099650;

			// aapt resource value: 0x7F060003
			public const int dark_theme = 2131099651;

			// aapt resource value: 0x7F060004
			public const int export_favorites = 2131099652;

			// aapt resource value: 0x7F060005
			public const int general = 2131099653;

			// aapt resource value: 0x7F060006
			public const int import_favorites = 2131099654;

			// aapt resource value: 0x7F060007
			public const int map = 2131099655;

			// aapt resource value: 0x7F060008
			public const int modify_logo = 2131099656;

			// aapt resource value: 0x7F060009
			public const int oasa_news = 2131099657;

			// aapt resource value: 0x7F06000A
			public const int opensource_developers = 2131099658;

			// aapt resource value: 0x7F06000B
			public const int rate = 2131099659;

			// aapt resource value: 0x7F06000C
			public const int routes = 2131099660;

			// aapt resource value: 0x7F06000D
			public const int settings = 2131099661;

			// aapt resource value: 0x7F06000E
			public const int strike_calendar = 2131099662;

			// aapt resource value: 0x7F06000F
			public const int timeTable = 2131099663;

			// aapt resource value: 0x7F060010
			public const int trip_planner = 2131099664;

			// aapt resource value: 0x7F060011
			public const int upgrade = 2131099665;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
		
		public partial class Style
		{
			
			// aapt resource value: 0x7F070000
			public const int dark = 2131165184;

			// aapt resource value: 0x7F070001
			public const int light = 2131165185;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Style()
			{
			}
		}
		
		public class Xml
		{
			// aapt resource value: 0x7F080000
			public const int network_security_config = 2131230720;

			// aapt resource value: 0x7F080001
			public const int xamarin_essentials_fileprovider_file_paths = 2131230721;
			
			static Xml()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Xml()
			{
			}
		}
	}
}
#pragma warning restore 1591
