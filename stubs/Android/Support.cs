// Stand-in of the Android support and design libraries: lists, pager, tabs, drawer, fragments,
// dialogs and notifications, with only what the app and the stand-in packages call. Not Android.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.Widget
{
	public class LinearLayoutManager
	{
		public LinearLayoutManager(Context context) { }
	}

	// Binds every row through its adapter, and again on each of the adapter's notifications.
	public class RecyclerView : ViewGroup
	{
		Adapter adapter;
		readonly List<ViewHolder> rows = new List<ViewHolder>();
		public RecyclerView(Context context) : base(context) { }
		public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		int scrolled = -1;

		/// <summary>
		/// The layout manager is ignored here, and every row is bound at once; Android's
		/// RecyclerView binds only the rows that are on screen.
		/// </summary>
		public void SetLayoutManager(LinearLayoutManager layout) { }

		// The row scrolled to is marked on the screen.
		public void ScrollToPosition(int position) => scrolled = position;

		// A new adapter makes its own rows; the old one is no longer listened to.
		public void SetAdapter(Adapter adapter)
		{
			if (this.adapter != null) this.adapter.Changed -= Bind;
			rows.Clear();
			this.adapter = adapter;
			adapter.Changed += Bind;
			Bind();
		}

		void Bind()
		{
			int count = adapter.ItemCount;
			while (rows.Count < count) rows.Add(adapter.OnCreateViewHolder(this, 0));
			rows.RemoveRange(count, rows.Count - count);
			for (int i = 0; i < count; i++)
			{
				rows[i].AdapterPosition = i;
				adapter.OnBindViewHolder(rows[i], i);
			}
		}

		internal override IEnumerable<View> Children => Enumerable.Empty<View>();
		internal override string Describe() => Host.Items(rows.Select(r => Host.Flat(r.ItemView)), scrolled);
		internal override bool TapItem(int n) => rows[n].ItemView.PerformClick();

		public abstract class Adapter
		{
			internal event Action Changed;
			public abstract int ItemCount { get; }
			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
			public abstract void OnBindViewHolder(ViewHolder holder, int position);
			public void NotifyDataSetChanged() => Changed?.Invoke();
		}

		public class ViewHolder
		{
			public View ItemView { get; }
			public int AdapterPosition { get; internal set; }
			public ViewHolder(View itemView) => ItemView = itemView;
		}
	}

	public class Toolbar : View
	{
		public string Title { get; set; }
		public Toolbar(Context context) : base(context) { }
		internal override string Describe() => "title: " + Title;
	}
}

namespace Android.Support.V4.View
{
	using Android.Support.V4.App;

	public abstract class PagerAdapter
	{
		public abstract int Count { get; }
		public virtual string GetPageTitle(int position) => null;
	}

	// Creates the current page and its neighbour when the adapter is set or the page changes.
	public class ViewPager : ViewGroup
	{
		FragmentPagerAdapter adapter;
		readonly Dictionary<int, Fragment> pages = new Dictionary<int, Fragment>();
		int current;
		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public PagerAdapter Adapter
		{
			get => adapter;
			set
			{
				// Only a FragmentPagerAdapter is accepted here, and any other adapter fails this
				// cast; Android's ViewPager takes any PagerAdapter.
				adapter = (FragmentPagerAdapter)value;
				CurrentItem = 0;
			}
		}

		public int CurrentItem
		{
			get => current;
			set
			{
				current = value;
				for (int i = Math.Max(0, value - 1); i <= value + 1 && i < adapter.Count; i++)
					if (!pages.ContainsKey(i))
					{
						pages[i] = adapter.GetItem(i);
						pages[i].Attach(adapter.Manager, this);
					}
			}
		}

		internal override IEnumerable<Android.Views.View> Children => new[] { pages[current].View };
	}
}

namespace Android.Support.V4.Widget
{
	public class DrawerLayout : ViewGroup
	{
		public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// Does nothing here, because this layout has no open or closed drawer state.
		/// </summary>
		public void CloseDrawers() { }
	}
}

namespace Android.Support.Design.Widget
{
	using Android.Support.V4.View;

	public class TabLayout : View
	{
		ViewPager pager;
		public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public void SetupWithViewPager(ViewPager viewPager) => pager = viewPager;

		internal override string Describe() => Host.Items(Enumerable.Range(0, pager.Adapter.Count).Select(pager.Adapter.GetPageTitle), pager.CurrentItem);
		internal override bool TapItem(int n)
		{
			pager.CurrentItem = n;
			return true;
		}
	}

	public class FloatingActionButton : ImageButton
	{
		public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	// The drawer: menu items from the layout's app:menu resource.
	public class NavigationView : View
	{
		internal readonly List<(int Id, string Title)> Items;
		public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

		public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) =>
			Items = Res.Menu(((Attrs)attrs)["menu"]).Select(e => (Res.IdOf(e.Attribute(Res.Android + "id").Value), Res.Text(e.Attribute(Res.Android + "title")?.Value))).ToList();

		internal void Select(int id) => NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs { MenuItem = new MenuItem { ItemId = id } });

		internal override string Describe() => Host.Items(Items.Select(i => Res.Name(i.Id) + " (" + i.Title + ")"), -1);

		class MenuItem : IMenuItem
		{
			public int ItemId { get; set; }
		}

		public class NavigationItemSelectedEventArgs : EventArgs
		{
			public IMenuItem MenuItem { get; internal set; }
		}
	}
}

namespace Android.Support.V4.App
{
	using Android.App;
	using View = Android.Views.View;

	public class FragmentActivity : Activity
	{
		FragmentManager manager;
		public FragmentManager SupportFragmentManager => manager ?? (manager = new FragmentManager(this, () => ContentView));
	}

	public class Fragment
	{
		FragmentManager child;
		public FragmentActivity Activity { get; private set; }
		public Context Context => Activity;
		public View View { get; private set; }
		public string Tag { get; internal set; }
		public Fragment ParentFragment { get; private set; }
		public FragmentManager ChildFragmentManager => child ?? (child = new FragmentManager(Activity, () => View, this));

		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public string GetString(int resId) => Activity.GetString(resId);

		// OnCreate runs once for each activity the fragment joins, with the manager's fragment as
		// its parent; the view is kept while it stays in the same one, unless a new one is asked for.
		internal View Attach(FragmentManager manager, ViewGroup container, bool newView = false)
		{
			var activity = manager.Activity;
			ParentFragment = manager.Parent;
			if (Activity != activity)
			{
				Activity = activity;
				child = null;
				View = null;
				OnCreate(null);
			}
			if (View == null || newView)
				View = OnCreateView(LayoutInflater.From(activity), container, null);
			return View;
		}
	}

	public class FragmentManager
	{
		internal readonly FragmentActivity Activity;
		internal readonly Func<View> Root;
		internal readonly Fragment Parent;
		internal FragmentManager(FragmentActivity activity, Func<View> root, Fragment parent = null)
		{
			Activity = activity;
			Root = root;
			Parent = parent;
		}

		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
	}

	public class FragmentTransaction
	{
		internal readonly FragmentManager Manager;
		readonly List<Action> steps = new List<Action>();
		internal FragmentTransaction(FragmentManager manager) => Manager = manager;

		// Puts the fragment's view in the container with the id, in place of what was there.
		public FragmentTransaction Replace(int containerViewId, Fragment fragment)
		{
			steps.Add(() =>
			{
				var container = Manager.Root().FindViewById<ViewGroup>(containerViewId);
				var view = fragment.Attach(Manager, container);
				container.RemoveAllViews();
				container.AddView(view);
			});
			return this;
		}

		public int Commit()
		{
			steps.ForEach(s => s());
			// Here the steps run at once and 0 is returned; Android's Commit schedules the
			// transaction to run later and returns a negative number when nothing was added to the
			// back stack.
			return 0;
		}
	}

	public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		internal readonly FragmentManager Manager;
		public FragmentPagerAdapter(FragmentManager fm) => Manager = fm;
		public abstract Fragment GetItem(int position);
	}

	public class DialogFragment : Fragment, IShownDialog
	{
		public void Show(FragmentTransaction transaction, string tag)
		{
			Tag = tag;
			Attach(transaction.Manager, null, true);
			Host.Current.Dialogs.Add(this);
		}

		public void Dismiss() => Host.Current.Dialogs.Remove(this);

		View IShownDialog.Content => View;
		/// <summary>
		/// Does nothing here, so ok and cancel on this dialog leave it shown.
		/// </summary>
		void IShownDialog.Press(bool positive) { }
		public override string ToString() => GetType().Name;
	}

	public class NotificationCompat
	{
		public class Style
		{
			internal string Text;
		}

		public class BigTextStyle : Style
		{
			public BigTextStyle BigText(string text)
			{
				Text = text;
				return this;
			}
		}

		public class Builder
		{
			readonly Notification notification = new Notification();
			public Builder(Context context, string channelId) => notification.ChannelId = channelId;

			public Builder SetContentTitle(string title)
			{
				notification.Title = title;
				return this;
			}

			/// <summary>
			/// The icon is ignored here, so a notification built without one is still shown;
			/// Android rejects a notification that has no valid small icon.
			/// </summary>
			public Builder SetSmallIcon(int icon) => this;

			public Builder SetStyle(Style style)
			{
				notification.Text = style.Text;
				return this;
			}

			public Notification Build() => notification;
		}
	}
}

namespace Android.Support.V7.App
{
	using Android.Support.V7.Widget;

	public class ActionBar
	{
		readonly Toolbar toolbar;
		internal ActionBar(Toolbar toolbar) => this.toolbar = toolbar;

		public string Title
		{
			get => toolbar.Title;
			set => toolbar.Title = value;
		}
	}

	public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
	{
		public ActionBar SupportActionBar { get; private set; }
		public void SetSupportActionBar(Toolbar toolbar) => SupportActionBar = new ActionBar(toolbar);
	}

	public class AlertDialog : IShownDialog
	{
		View view;
		(string Text, EventHandler<DialogClickEventArgs> Handler) positive, negative;

		public void Show() => Host.Current.Dialogs.Add(this);

		View IShownDialog.Content => view;

		void IShownDialog.Press(bool isPositive)
		{
			var button = isPositive ? positive : negative;
			Host.Current.Dialogs.Remove(this);
			button.Handler?.Invoke(this, new DialogClickEventArgs());
		}

		public override string ToString() => string.Join(" ", new[] { positive.Text == null ? null : "[ok: " + positive.Text + "]", negative.Text == null ? null : "[cancel: " + negative.Text + "]" }.Where(b => b != null));

		public class Builder
		{
			readonly AlertDialog dialog = new AlertDialog();
			public Builder(Context context) { }

			public Builder SetView(View view)
			{
				dialog.view = view;
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.positive = (text, handler);
				return this;
			}

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.negative = (text, handler);
				return this;
			}

			/// <summary>
			/// Ignored here: back always removes the top dialog, even when Android would keep a
			/// dialog that is not cancelable.
			/// </summary>
			public Builder SetCancelable(bool cancelable) => this;

			public AlertDialog Create() => dialog;

			public AlertDialog Show()
			{
				dialog.Show();
				return dialog;
			}
		}
	}
}
