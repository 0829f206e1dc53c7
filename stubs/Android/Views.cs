// Stand-in of Android's views and widgets: each holds what the app puts in it and describes it as
// text for the host's screen. Only what the app and the stand-in packages call. Not Android.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content;
using Android.Database;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public interface IMenuItem
	{
		int ItemId { get; }
	}

	public class View
	{
		public Context Context { get; }
		public int Id { get; set; }
		public ViewStates Visibility { get; set; }
		public ViewGroup Parent { get; internal set; }
		public event EventHandler Click;

		public View(Context context) => Context = context;
		public View(Context context, IAttributeSet attrs) : this(context)
		{
			var a = attrs as Attrs;
			Id = Res.IdOf(a?["id"]);
			// Only "gone" is read from the visibility attribute; "invisible" leaves the view
			// Visible, unlike Android, which makes it Invisible.
			if (a?["visibility"] == "gone") Visibility = ViewStates.Gone;
		}

		public virtual bool PerformClick()
		{
			Click?.Invoke(this, EventArgs.Empty);
			// True comes back even when no Click handler is attached; Android returns false when
			// no click listener was called.
			return true;
		}

		public T FindViewById<T>(int id) where T : View => Find(v => v.Id == id) as T;

		internal View Find(Func<View, bool> match) =>
			match(this) ? this : Children.Select(c => c.Find(match)).FirstOrDefault(v => v != null);

		internal virtual IEnumerable<View> Children => Enumerable.Empty<View>();

		// What the screen shows of this view itself; null for none.
		internal virtual string Describe() => null;

		// A tap on row, item or tab N of this view, or else of the first view inside it that has
		// items; false where none has.
		internal virtual bool TapItem(int n) => Children.Any(c => c.TapItem(n));
	}

	public class ViewGroup : View
	{
		readonly List<View> children = new List<View>();
		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>
		/// A child that already has a parent is added again without complaint, where Android throws
		/// an IllegalStateException.
		/// </summary>
		public void AddView(View child)
		{
			child.Parent = this;
			children.Add(child);
		}

		/// <summary>
		/// The removed children keep their Parent here, unlike Android, which clears each child's
		/// parent.
		/// </summary>
		public void RemoveAllViews() => children.Clear();

		internal override IEnumerable<View> Children => children;
	}

	public class LayoutInflater
	{
		readonly Context context;
		LayoutInflater(Context context) => this.context = context;
		public static LayoutInflater From(Context context) => new LayoutInflater(context);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var view = Build(Res.Layout(resource));
			if (attachToRoot) root?.AddView(view);
			// The inflated view comes back even when it was attached to root, unlike Android,
			// which then returns root.
			return view;
		}

		View Build(XElement element)
		{
			var view = (View)Activator.CreateInstance(Res.ViewType(element.Name.LocalName), context, new Attrs(element));
			foreach (var child in element.Elements())
				((ViewGroup)view).AddView(Build(child));
			return view;
		}
	}

	// The attributes of a layout element, by local name (android:id gives "id").
	internal class Attrs : IAttributeSet
	{
		readonly XElement element;
		public Attrs(XElement element) => this.element = element;
		public string this[string name] => element.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
	}
}

namespace Android.Widget
{
	using Android.Views;

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public LinearLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(null) { }
		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class TextView : View
	{
		public string Text { get; set; }
		public float TextSize { get; set; }
		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) => Text = Res.Text(((Attrs)attrs)["text"]);
		internal override string Describe() => Text;
	}

	public class Button : TextView
	{
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ImageButton : View
	{
		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		internal override string Describe() => "button";
	}

	public class CompoundButton : Button
	{
		public bool Checked { get; set; }
		public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

		// The state changes before Click is raised, as on Android.
		public override bool PerformClick()
		{
			Checked = this is RadioButton || !Checked;
			return base.PerformClick();
		}

		internal override string Describe() => (Checked ? "(x)" : "( )") + (Text == null ? "" : " " + Text);
	}

	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class Switch : CompoundButton
	{
		public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context) { }
		internal override string Describe() => "loading";
	}

	public abstract class BaseAdapter
	{
		internal event Action Changed;
		public abstract int Count { get; }
		internal abstract string Text(int position);
		public void NotifyDataSetChanged() => Changed?.Invoke();
	}

	public class ArrayAdapter<T> : BaseAdapter
	{
		readonly List<T> items;
		public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) => items = objects.ToList();
		public override int Count => items.Count;
		internal override string Text(int position) => items[position]?.ToString();

		public void Insert(T item, int index)
		{
			items.Insert(index, item);
			NotifyDataSetChanged();
		}

		public void AddAll(ICollection<T> collection)
		{
			items.AddRange(collection);
			NotifyDataSetChanged();
		}
	}

	public class AdapterView : ViewGroup
	{
		public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public class ItemSelectedEventArgs : EventArgs
		{
			public int Position { get; internal set; }
		}
	}

	public class Spinner : AdapterView
	{
		BaseAdapter adapter;
		int selected = -1, reported = -1;
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;
		public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public BaseAdapter Adapter
		{
			get => adapter;
			set
			{
				adapter = value;
				selected = adapter.Count > 0 ? 0 : -1;
				adapter.Changed += () =>
				{
					if (selected < 0 && adapter.Count > 0) selected = 0;
					Report();
				};
				Report();
			}
		}

		public void SetSelection(int position)
		{
			selected = position;
			Report();
		}

		// As on Android, ItemSelected comes after the current call, once for each new selection.
		void Report() => Looper.Post(() =>
		{
			if (selected < 0 || selected >= adapter.Count || selected == reported) return;
			reported = selected;
			ItemSelected?.Invoke(this, new ItemSelectedEventArgs { Position = selected });
		});

		internal override string Describe() => adapter == null ? "" : Host.Items(Enumerable.Range(0, adapter.Count).Select(adapter.Text), selected);
		internal override bool TapItem(int n)
		{
			SetSelection(n);
			return true;
		}
	}

	public class CursorAdapter
	{
		public ICursor Cursor { get; private set; }
		/// <summary>
		/// The old cursor is left open here, unlike Android's changeCursor, which closes it.
		/// </summary>
		public void ChangeCursor(ICursor cursor) => Cursor = cursor;
	}

	// Rows show the cursor's column 1.
	public class SimpleCursorAdapter : CursorAdapter
	{
		/// <summary>
		/// The cursor c and the column mapping are dropped, so Cursor stays null until
		/// ChangeCursor, unlike Android, which starts the adapter on c.
		/// </summary>
		public SimpleCursorAdapter(Context context, int layout, ICursor c, string[] from, int[] to) { }
	}

	public class SearchView : ViewGroup
	{
		public string Query { get; private set; } = "";
		public bool Iconified { get; set; } = true;
		public CursorAdapter SuggestionsAdapter { get; set; }
		public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
		public event EventHandler<SuggestionClickEventArgs> SuggestionClick;
		public SearchView(Context context) : base(context) { }

		/// <summary>
		/// submit is ignored and only QueryTextChange is raised, unlike Android, which also submits
		/// the query when submit is true.
		/// </summary>
		public void SetQuery(string query, bool submit)
		{
			Query = query;
			QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs { NewText = query });
		}

		public class QueryTextChangeEventArgs : EventArgs
		{
			public string NewText { get; internal set; }
		}

		public class SuggestionClickEventArgs : EventArgs
		{
			public int Position { get; internal set; }
		}

		internal void Type(string text)
		{
			Iconified = false;
			SetQuery(text, false);
		}

		internal override string Describe()
		{
			if (Iconified) return "search";
			var c = SuggestionsAdapter?.Cursor as MatrixCursor;
			var rows = c?.Rows.Select(r => r[1]?.ToString()) ?? Enumerable.Empty<string>();
			return "search: " + Query + (c?.Count > 0 ? "\n" + Host.Items(rows, -1) : "");
		}

		internal override bool TapItem(int n)
		{
			SuggestionClick?.Invoke(this, new SuggestionClickEventArgs { Position = n });
			return true;
		}
	}

	public enum ToastLength { Short, Long }

	public class Toast
	{
		readonly string text;
		Toast(string text) => this.text = text;
		/// <summary>
		/// duration is ignored, and Show passes the text to Host.Log instead of showing it on
		/// screen as Android does.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
		public void Show() => Host.Log("toast: " + text);
	}
}

namespace Android.Webkit
{
	public class WebView : Android.Views.View
	{
		string shown;
		public WebView(Context context) : base(context) { }
		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => shown = data;
		/// <summary>
		/// The URL is kept as it is and described as text, and nothing is fetched, unlike Android,
		/// which loads the page.
		/// </summary>
		public void LoadUrl(string url) => shown = url;

		// The page's text, its markup left out.
		internal override string Describe() => shown == null ? "" : Regex.Replace(Regex.Replace(shown, "<style[^>]*>.*?</style>|<[^>]+>", " ", RegexOptions.Singleline), @"\s+", " ").Trim();
	}
}
