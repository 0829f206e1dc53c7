// Stand-in of Mono.Android's runtime, content and app types: only what the app and the stand-in
// packages call, written from those callers. Not Android.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef }

	public static class ResourceIdManager
	{
		public static void UpdateIdValues() { }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public class GeneratedEnumAttribute : Attribute { }

	public class RaiseThrowableEventArgs : EventArgs
	{
		public Exception Exception { get; internal set; }
		public bool Handled { get; set; }
	}

	public static class AndroidEnvironment
	{
		public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

		// Returns whether a handler marked the exception handled.
		internal static bool Raise(Exception e)
		{
			var args = new RaiseThrowableEventArgs { Exception = e };
			UnhandledExceptionRaiser?.Invoke(null, args);
			return args.Handled;
		}
	}
}

namespace Android.OS
{
	public class Bundle { }
}

namespace Android.Util
{
	public interface IAttributeSet { }
}

namespace Android.Print
{
	public class PrintManager { }
}

namespace Android.Graphics
{
	public struct Color
	{
		public byte R, G, B;
		Color(byte r, byte g, byte b) { R = r; G = g; B = b; }
		public static Color DarkGray => new Color(0xA9, 0xA9, 0xA9);
		public static Color White => new Color(0xFF, 0xFF, 0xFF);
		public static Color LightBlue => new Color(0xAD, 0xD8, 0xE6);
	}
}

namespace Android.Content
{
	public class Context
	{
		public const string NotificationService = "notification";

		public string GetString(int resId) => Res.String(resId);

		/// <summary>
		/// Here any name but the notification service gives null, whereas Android returns the
		/// system service for each name it knows.
		/// </summary>
		public object GetSystemService(string name) => name == NotificationService ? Android.App.NotificationManager.Instance : null;
	}

	public class DialogClickEventArgs : EventArgs { }
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

	public enum Permission { Granted, Denied }
}

namespace Android.Database
{
	public interface ICursor
	{
		int Count { get; }
		bool MoveToPosition(int position);
		string GetString(int column);
	}

	public class MatrixCursor : ICursor
	{
		internal readonly List<object[]> Rows = new List<object[]>();
		int position = -1;
		/// <summary>
		/// The column names are ignored here, so a column is read only by its index.
		/// </summary>
		public MatrixCursor(string[] columnNames) { }
		public void AddRow(object[] columnValues) => Rows.Add(columnValues);
		public int Count => Rows.Count;
		/// <summary>
		/// Here any position below Count, including a negative one, returns true; Android's cursor
		/// returns false for a position below 0 or at or past Count.
		/// </summary>
		public bool MoveToPosition(int position) => (this.position = position) < Rows.Count;
		public string GetString(int column) => Rows[position][column]?.ToString();
	}
}

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ApplicationAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
	}

	public class Application : Android.Content.Context
	{
		public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
		public virtual void OnCreate() { }
	}

	public class Activity : Android.Content.Context
	{
		internal View ContentView;
		internal int ThemeId;
		internal bool Finished;

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		internal void PerformCreate() => OnCreate(null);

		public void SetContentView(int layoutResId) => ContentView = LayoutInflater.From(this).Inflate(layoutResId, null, false);

		public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

		public void RunOnUiThread(Action action) => Looper.Run(action);

		public virtual void SetTheme(int resId) => ThemeId = resId;

		// The activity is created anew, as Android does after a configuration change.
		public virtual void Recreate() => Looper.Post(() => Host.Current.Launch(GetType()));

		public virtual void OnBackPressed() => Finish();

		public void Finish() => Finished = true;

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
	}

	public class Notification
	{
		internal string ChannelId, Title, Text;
	}

	public enum NotificationImportance { Default = 3 }

	public class NotificationChannel
	{
		internal string Id;
		public NotificationChannel(string id, string name, NotificationImportance importance) => Id = id;
	}

	public class NotificationManager
	{
		internal static readonly NotificationManager Instance = new NotificationManager();
		readonly HashSet<string> channels = new HashSet<string>();

		public void CreateNotificationChannel(NotificationChannel channel) => channels.Add(channel.Id);

		// As on Android 8 and later, a notification for a channel that was never created is dropped.
		public void Notify(int id, Notification notification)
		{
			if (channels.Contains(notification.ChannelId))
				Host.Log($"notification [{notification.ChannelId}] {notification.Title}: {notification.Text}");
		}
	}
}
