// The host: does Android's part for the app. It reads the app's resources, runs one UI thread,
// creates the Application and the launcher activity, prints the screen as text and turns typed
// commands into taps. A stand-in, not Android.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;

namespace Android
{
	internal interface IShownDialog
	{
		View Content { get; }
		void Press(bool positive);
	}

	public class Host
	{
		public static Host Current { get; private set; }
		internal readonly List<IShownDialog> Dialogs = new List<IShownDialog>();
		readonly Assembly app;
		Activity activity;
		static TextWriter output = Console.Out;

		public Host(Assembly app, TextWriter writer)
		{
			this.app = app;
			output = writer;
			Current = this;
			Res.Load(app);
			// The app's files folder (Personal) exists on a device; here it is made if missing.
			Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
		}

		// Prints what happens outside the screen: toasts, notifications, what other apps are handed.
		public static void Log(string text)
		{
			lock (output) output.WriteLine(text);
		}

		public static void Run(Assembly app)
		{
			var host = new Host(app, Console.Out);
			Log(host.Start());
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit" && !host.Finished)
				Log(host.Do(line));
		}

		public bool Finished => activity.Finished;

		// Creates the Application and the launcher activity; returns the first screen.
		public string Start()
		{
			var types = app.GetTypes();
			Looper.Post(() =>
			{
				var application = (Application)Activator.CreateInstance(types.Single(t => t.IsDefined(typeof(ApplicationAttribute))), IntPtr.Zero, Runtime.JniHandleOwnership.DoNotTransfer);
				application.OnCreate();
				Launch(types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
			});
			return Screen();
		}

		internal void Launch(Type activityType)
		{
			Dialogs.Clear();
			activity = (Activity)Activator.CreateInstance(activityType);
			activity.PerformCreate();
		}

		// Runs one typed command on the UI thread, lets it go idle and returns the screen.
		public string Do(string command)
		{
			var words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return Screen();
			try
			{
				if (words[0] == "wait")
					Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1])));
				else
					Looper.Send(() => Command(words));
			}
			catch (Exception e)
			{
				return "error: " + e.Message + "\n" + Screen();
			}
			return Screen();
		}

		void Command(string[] w)
		{
			switch (w[0])
			{
				case "screen": break;
				case "tap":
					var view = Find(w[1]);
					if (w.Length == 2) view.PerformClick();
					else if (!view.TapItem(int.Parse(w[2]))) throw new ArgumentException(w[1] + " has no items");
					break;
				case "type": ((SearchView)Find(w[1]).Find(v => v is SearchView)).Type(w.Length > 2 ? w[2] : ""); break;
				case "menu": ((NavigationView)activity.ContentView.Find(v => v is NavigationView)).Select(Res.IdOf("@id/" + w[1])); break;
				case "ok": Dialogs.Last().Press(true); break;
				case "cancel": Dialogs.Last().Press(false); break;
				// As on Android, back closes the dialog on top first.
				case "back":
					if (Dialogs.Count > 0) Dialogs.RemoveAt(Dialogs.Count - 1);
					else activity.OnBackPressed();
					break;
				default: throw new ArgumentException("unknown command " + w[0]);
			}
		}

		// A view of the dialog on top, else of the activity, by its id's name.
		public View Find(string idName)
		{
			int id = Res.IdOf("@id/" + idName);
			var roots = Dialogs.Select(d => d.Content).Reverse().Append(activity.ContentView);
			return roots.Select(r => r?.Find(v => v.Id == id && Visible(v))).FirstOrDefault(v => v != null)
				?? throw new ArgumentException("no view " + idName + " on the screen");
		}

		static bool Visible(View v) => v.Visibility == ViewStates.Visible && (v.Parent == null || Visible(v.Parent));

		// Waits until the UI thread has had nothing to do for a while and nothing is loading.
		string Screen()
		{
			var end = DateTime.Now.AddSeconds(20);
			while (DateTime.Now < end && (!Looper.Quiet(300) || Looper.Call(() => activity?.ContentView?.Find(v => v is ProgressBar && Visible(v)) != null)))
				Thread.Sleep(50);
			return Looper.Call(Print);
		}

		string Print()
		{
			var sb = new StringBuilder();
			if (activity.Finished) return "(the app has ended)\n";
			sb.AppendLine($"== {activity.GetType().Name}, theme {Res.Name(activity.ThemeId)} ==");
			Print(activity.ContentView, 0, sb);
			foreach (var dialog in Dialogs)
			{
				sb.AppendLine("== dialog " + dialog + " ==");
				Print(dialog.Content, 0, sb);
			}
			return sb.ToString();
		}

		static void Print(View v, int depth, StringBuilder sb)
		{
			if (v == null || v.Visibility != ViewStates.Visible) return;
			var text = v.Describe();
			if (text != null)
			{
				var pad = new string(' ', 2 * depth++);
				var name = Res.Name(v.Id) is string n ? n + ": " : "";
				// A list goes under its name, a row a line.
				if (text.StartsWith("[")) sb.Append(pad).AppendLine(name.TrimEnd()).Append(pad + "  ").AppendLine(text.Replace("\n", "\n  " + pad));
				else sb.Append(pad).Append(name).AppendLine(text.Replace("\n", "\n  " + pad));
			}
			foreach (var child in v.Children) Print(child, depth, sb);
		}

		// The text of a row: what its visible views show, on one line.
		internal static string Flat(View v) => v.Visibility != ViewStates.Visible ? "" :
			string.Join(" ", new[] { v.Describe() }.Concat(v.Children.Select(Flat)).Where(t => !string.IsNullOrEmpty(t)));

		internal static string Items(IEnumerable<string> items, int selected) =>
			string.Join("\n", items.Select((t, i) => $"[{i}] {t}" + (i == selected ? "  <" : "")));
	}

	// The one UI thread; awaits in UI code come back to it through its SynchronizationContext.
	internal static class Looper
	{
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static Thread thread;
		static DateTime lastBusy = DateTime.Now;
		static int running, operations;

		// Counts the async void methods begun on the UI thread (event handlers, navigation) that
		// have not finished, so that idle waits for what they await.
		class Context : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => Looper.Post(() => d(state));
			public override void Send(SendOrPostCallback d, object state) => Looper.Send(() => d(state));
			public override void OperationStarted() => Interlocked.Increment(ref operations);
			public override void OperationCompleted() => Interlocked.Decrement(ref operations);
		}

		static void Loop()
		{
			SynchronizationContext.SetSynchronizationContext(new Context());
			foreach (var action in queue.GetConsumingEnumerable())
			{
				running = 1;
				try { action(); }
				catch (Exception e)
				{
					// An exception that escapes a UI callback goes to the app's raiser; unhandled, it ends the app.
					if (!Runtime.AndroidEnvironment.Raise(e))
					{
						Host.Log("FATAL: " + e);
						Environment.Exit(1);
					}
				}
				lastBusy = DateTime.Now;
				running = 0;
			}
		}

		public static void Post(Action action)
		{
			lock (queue)
				if (thread == null)
				{
					thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
					thread.Start();
				}
			lastBusy = DateTime.Now;
			queue.Add(action);
		}

		public static void Run(Action action)
		{
			if (Thread.CurrentThread == thread) action();
			else Post(action);
		}

		public static T Call<T>(Func<T> func)
		{
			T result = default;
			Send(() => result = func());
			return result;
		}

		public static void Send(Action action)
		{
			if (Thread.CurrentThread == thread) { action(); return; }
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Post(() =>
				{
					try { action(); }
					catch (Exception e) { error = e; }
					finally { done.Set(); }
				});
				done.Wait();
			}
			if (error != null) throw error;
		}

		public static bool Quiet(int milliseconds) => queue.Count == 0 && running == 0 && operations == 0 && (DateTime.Now - lastBusy).TotalMilliseconds > milliseconds;
	}

	// The app's resources: ids from its Resource class, the files from Resources/ beside it.
	internal static class Res
	{
		public static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Type> viewTypes = new Dictionary<string, Type>();
		static Dictionary<string, string> strings = new Dictionary<string, string>();
		static string dir;

		public static void Load(Assembly app)
		{
			dir = Path.Combine(Path.GetDirectoryName(app.Location), "Resources");
			foreach (var kind in app.GetTypes().Where(t => t.DeclaringType?.Name == "Resource"))
				foreach (var f in kind.GetFields().Where(f => f.IsLiteral))
				{
					var value = (int)f.GetValue(null);
					names[value] = f.Name;
					ids[kind.Name.ToLower() + "/" + f.Name] = value;
				}
			strings = XDocument.Load(Path.Combine(dir, "values", "strings.xml")).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
			foreach (var t in typeof(Res).Assembly.GetTypes().Concat(app.GetTypes()).Where(t => typeof(View).IsAssignableFrom(t)))
			{
				viewTypes[t.FullName.ToLower()] = t;
				if (t.Namespace == "Android.Widget" || t.Namespace == "Android.Views" || t.Namespace == "Android.Webkit")
					viewTypes[t.Name.ToLower()] = t;
			}
		}

		public static string Name(int id) => names.TryGetValue(id, out var n) ? n : null;

		// "@+id/x" or "@id/x" to Resource.Id.x; 0 for none.
		public static int IdOf(string reference) =>
			reference == null ? 0 : ids.TryGetValue("id/" + reference.Substring(reference.IndexOf('/') + 1), out var id) ? id : throw new ArgumentException("no id " + reference);

		public static string String(int id) => strings[Name(id)];

		public static string Text(string value) => value != null && value.StartsWith("@string/") ? strings[value.Substring(8)] : value;

		public static XElement Layout(int id) => XDocument.Load(Path.Combine(dir, "layout", Name(id) + ".xml")).Root;

		public static IEnumerable<XElement> Menu(string reference) => XDocument.Load(Path.Combine(dir, "menu", reference.Substring(6) + ".xml")).Root.Elements("item");

		public static Type ViewType(string element) => viewTypes.TryGetValue(element.ToLower(), out var t) ? t : throw new ArgumentException("no view type " + element);
	}
}
