using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Belvitra.Core.Services;
using Belvitra.Core.ViewModels;
using Belvitra.Droid.Controls;
using OpenExtensions.Droid;
using OpenExtensions.Droid.FragmentNavigation;
using Unity;

namespace Belvitra.Droid.Views
{
	/// <summary>
	/// The list of all lines; a tap opens the line.
	/// </summary>
	public class Home : NavigationFragment
	{
		readonly HomeViewModel VM = Belvitra.Core.App.Container.Resolve<HomeViewModel>();
		RecyclerView LinesRv;
		FastScrollBar FastScrollBar;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			VM.LinesUpdated += (s, e) => ShowLines();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var root = inflater.Inflate(Resource.Layout.home_view, container, false);
			LinesRv = root.FindViewById<RecyclerView>(Resource.Id.linesRv);
			LinesRv.SetLayoutManager(new LinearLayoutManager(Context));
			FastScrollBar = root.FindViewById<FastScrollBar>(Resource.Id.fastScrollBar);
			// Lines loaded on an earlier visit raise no LinesUpdated, so they are shown at once.
			if (OasaAPI.Lines != null)
				ShowLines();
			return root;
		}

		void ShowLines()
		{
			var lines = OasaAPI.Lines;
			var adapter = lines.GetRecyclerAdapter((holder, item, position) =>
				{
					holder.FindCachedViewById<TextView>(Resource.Id.description).Text = $"{item.line_id}: {item.Description}";
				}, Resource.Layout.simple_list_item, (oldP, oldV, newP, newV) => VM.LinesCommand.Execute(lines[newP]));
			LinesRv.SetAdapter(adapter);
			// Each first letter of a line id maps to the position of the first line with it.
			var sections = lines.Select((line, index) => (Letter: line.line_id.Substring(0, 1), index))
				.GroupBy(x => x.Letter)
				.ToDictionary(x => x.Key, x => x.First().index);
			FastScrollBar.Setup(adapter, sections);
		}

		public override Task OnNavigatingTo() => VM.InitializeAsync();
	}
}
