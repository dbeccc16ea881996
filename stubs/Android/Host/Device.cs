// Stand-in for the Android device under Mono.Android: the main thread's queue, the activity stack with its lifecycle
// in Android's order, shown dialogs and menus, toasts, the intents handed to other apps (phone, mail, maps, camera),
// preferences and files of the app. A device program or a test drives it (Start, Tap, Type, Item, Back, ...) and
// reads it (Screen, Toasts, Intents).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using Activity = Android.App.Activity;

namespace Android.Host
{
	/// <summary>An error in a device command (no such view, nothing to tap), not in the app.</summary>
	public class DeviceException : Exception
	{
		public DeviceException(string message) : base(message)
		{
		}
	}

	public static partial class Device
	{
		private static readonly object queueLock = new object();
		private static readonly List<Posted> queue = new List<Posted>();
		private static readonly AutoResetEvent queueSignal = new AutoResetEvent(false);
		private static readonly object uiLock = new object();
		private static readonly MainThreadContext mainContext = new MainThreadContext();
		private static readonly List<Activity> stack = new List<Activity>();
		private static readonly List<Dialog> dialogs = new List<Dialog>();
		private static readonly List<string> toasts = new List<string>();
		private static readonly List<Intent> intents = new List<Intent>();
		private static readonly List<Exception> crashes = new List<Exception>();
		private static readonly Dictionary<string, SharedPreferences> preferences = new Dictionary<string, SharedPreferences>(StringComparer.Ordinal);
		private static readonly Dictionary<Activity, List<KeyValuePair<int, Activity>>> pendingResults = new Dictionary<Activity, List<KeyValuePair<int, Activity>>>();
		private static long sequence;

		[ThreadStatic]
		private static int uiDepth;

		private sealed class Posted
		{
			internal long Due;
			internal long Sequence;
			internal Action Action;
		}

		static Device()
		{
			// Every run gets the same fixed display: density 2 and 720 by 1280 pixels. An Android
			// device reports the values of its own screen instead. Configure later recomputes only
			// the pixel size from the dp size, so a tablet in landscape becomes 1280 × 2 = 2560 by
			// 2 × 800 = 1600 pixels, while Xdpi stays 320.
			DisplayMetrics = new Android.Util.DisplayMetrics { Density = 2f, ScaledDensity = 2f, WidthPixels = 720, HeightPixels = 1280, Xdpi = 320 };
			Model = "Phone";
			SdkInt = Android.OS.BuildVersionCodes.P;
			// The device id is one fixed string on every run, whereas Android gives each device
			// its own value.
			AndroidId = "5d3c0a6e1f2b4c7d";
			Configuration = new Configuration { SmallestScreenWidthDp = 360, ScreenWidthDp = 360, ScreenHeightDp = 640, Orientation = Android.Content.Res.Orientation.Portrait };
			ContentResolver = new DeviceContentResolver();
		}

		// ---- The app and its environment ----

		public static Assembly AppAssembly { get; private set; }

		internal static ResourceTable ResourceTable { get; private set; }

		internal static Resources AppResources { get; private set; }

		internal static AssetManager Assets { get; private set; }

		internal static PackageManager PackageManager { get; private set; }

		internal static Resources.Theme DefaultTheme { get; private set; }

		internal static Android.Views.InputMethods.InputMethodManager InputMethodManager { get; private set; }

		internal static Application Application { get; private set; }

		internal static string PackageName { get; private set; }

		internal static string AppLabel { get; private set; }

		private static string AppTheme { get; set; }

		private static HashSet<string> providerAuthorities = new HashSet<string>(StringComparer.Ordinal);

		/// <summary>The folder where the app's files and preferences live; from ANDROID_DEVICE_DATA, else a temporary folder.</summary>
		public static string DataPath { get; private set; }

		internal static string FilesPath
		{
			get { return Path.Combine(DataPath, "files"); }
		}

		internal static Android.Util.DisplayMetrics DisplayMetrics { get; private set; }

		internal static string Model { get; private set; }

		internal static Android.OS.BuildVersionCodes SdkInt { get; private set; }

		internal static string AndroidId { get; private set; }

		internal static Configuration Configuration { get; private set; }

		internal static ContentResolver ContentResolver { get; private set; }

		/// <summary>Makes the device a tablet (smallest width 800 dp) or a phone (360 dp), upright or turned.</summary>
		public static void Configure(bool tablet, bool landscape)
		{
			var shortSide = tablet ? 800 : 360;
			var longSide = tablet ? 1280 : 640;
			// Only the configuration and the pixel sizes change here. No running activity is
			// destroyed and recreated, and none gets OnConfigurationChanged, as Android would do
			// on a rotation or a change of screen size.
			Configuration = new Configuration
			{
				SmallestScreenWidthDp = shortSide,
				ScreenWidthDp = landscape ? longSide : shortSide,
				ScreenHeightDp = landscape ? shortSide : longSide,
				Orientation = landscape ? Android.Content.Res.Orientation.Landscape : Android.Content.Res.Orientation.Portrait
			};
			DisplayMetrics.WidthPixels = (int)(Configuration.ScreenWidthDp * DisplayMetrics.Density);
			DisplayMetrics.HeightPixels = (int)(Configuration.ScreenHeightDp * DisplayMetrics.Density);
		}

		/// <summary>The view that has the focus (the one the keyboard types into).</summary>
		internal static View FocusedView { get; set; }

		// ---- What the device shows and recorded ----

		/// <summary>The activities, the bottom first.</summary>
		public static IReadOnlyList<Activity> Activities
		{
			get { return stack.ToList(); }
		}

		public static Activity CurrentActivity
		{
			get { return stack.Count == 0 ? null : stack[stack.Count - 1]; }
		}

		/// <summary>The dialogs shown, the topmost last.</summary>
		public static IReadOnlyList<Dialog> Dialogs
		{
			get { return dialogs.ToList(); }
		}

		/// <summary>Every toast shown, in order.</summary>
		public static IReadOnlyList<string> Toasts
		{
			get { lock (toasts) { return toasts.ToList(); } }
		}

		/// <summary>The intents handed to other apps (phone call, e-mail, map, camera), in order.</summary>
		public static IReadOnlyList<Intent> Intents
		{
			get { lock (intents) { return intents.ToList(); } }
		}

		/// <summary>Exceptions the app let escape on the main thread (on a device, each would end the app).</summary>
		public static IReadOnlyList<Exception> Crashes
		{
			get { lock (crashes) { return crashes.ToList(); } }
		}

		/// <summary>True once the last activity has finished.</summary>
		public static bool AppClosed { get; private set; }

		internal static ContextMenu OpenContextMenu { get; private set; }

		// ---- Start and stop ----

		/// <summary>Loads the app and starts its launcher activity ([Activity(MainLauncher = true)]), then waits until it is idle.</summary>
		public static void Start(Assembly app = null, string dataPath = null)
		{
			Stop();
			Load(app, dataPath);
			var launcher = FindLauncher();
			if (launcher == null)
			{
				throw new DeviceException("The app has no activity with [Activity(MainLauncher = true)].");
			}

			var intent = new Intent("android.intent.action.MAIN") { ComponentType = launcher };
			RunOnMainThread(() => Launch(null, intent, -1));
			WaitIdle();
		}

		/// <summary>Starts an activity of any type (a test's own host activity, or one of the app's) and waits until the app is idle.</summary>
		public static T Launch<T>(Intent intent = null) where T : Activity
		{
			if (ResourceTable == null)
			{
				Load();
			}

			var launch = intent == null ? new Intent() : new Intent(intent);
			launch.ComponentType = typeof(T);
			RunOnMainThread(() => Launch(CurrentActivity, launch, -1));
			WaitIdle();
			return stack.OfType<T>().LastOrDefault();
		}

		/// <summary>Loads the app without starting an activity (for tests of single views).</summary>
		public static void Load(Assembly app = null, string dataPath = null)
		{
			AppAssembly = app ?? FindAppAssembly();
			hostBusyThreads = BusyPoolThreads();
			ResourceTable = new ResourceTable(AppAssembly);
			AppResources = new Resources();
			Assets = new AssetManager();
			PackageManager = new DevicePackageManager();
			InputMethodManager = new Android.Views.InputMethods.InputMethodManager();
			DataPath = dataPath ?? Environment.GetEnvironmentVariable("ANDROID_DEVICE_DATA") ?? Path.Combine(Path.GetTempPath(), "android-device-" + Process.GetCurrentProcess().Id);
			Directory.CreateDirectory(DataPath);
			ProvideHome();
			ReadManifest();
			DefaultTheme = new Resources.Theme(0);
			Application = new Application();
			AppClosed = false;
		}

		/// <summary>Finishes every activity and forgets the device's state (toasts, intents, dialogs, preferences in memory).</summary>
		public static void Stop()
		{
			if (ResourceTable != null)
			{
				RunOnMainThread(() =>
				{
					foreach (var activity in stack.ToList().AsEnumerable().Reverse())
					{
						Destroy(activity);
					}
				});
			}

			lock (queueLock)
			{
				queue.Clear();
			}

			stack.Clear();
			dialogs.Clear();
			pendingResults.Clear();
			OpenContextMenu = null;
			FocusedView = null;
			lock (toasts)
			{
				toasts.Clear();
			}

			lock (intents)
			{
				intents.Clear();
			}

			lock (crashes)
			{
				crashes.Clear();
			}

			lock (preferences)
			{
				preferences.Clear();
			}

			ScreenMarks.Reset();
		}

		/// <summary>
		/// As on Android, where the app's "personal" folder is its files folder: HOME becomes the device's home folder,
		/// whose Documents (Environment.SpecialFolder.MyDocuments) is the app's files folder.
		/// </summary>
		private static void ProvideHome()
		{
			Directory.CreateDirectory(FilesPath);
			var home = Path.Combine(DataPath, "home");
			Directory.CreateDirectory(home);
			var documents = Path.Combine(home, "Documents");
			if (!Directory.Exists(documents))
			{
				Directory.CreateSymbolicLink(documents, FilesPath);
			}

			Environment.SetEnvironmentVariable("HOME", home);
		}

		private static Assembly FindAppAssembly()
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (!assembly.IsDynamic && assembly.GetType("VALVIVEX.Norroza.M1.Mobile.Resource", false) != null)
				{
					return assembly;
				}
			}

			try
			{
				return Assembly.Load("VALVIVEX.Norroza.M1.Mobile.App.TorvaRo");
			}
			catch (FileNotFoundException)
			{
				throw new DeviceException("The app assembly (the one with VALVIVEX.Norroza.M1.Mobile.Resource) is not loaded.");
			}
		}

		private static Type FindLauncher()
		{
			Type[] types;
			try
			{
				types = AppAssembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types.Where(t => t != null).ToArray();
			}

			return types.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract
				&& t.GetCustomAttribute<ActivityAttribute>(false) != null && t.GetCustomAttribute<ActivityAttribute>(false).MainLauncher);
		}

		private static void ReadManifest()
		{
			PackageName = AppAssembly.GetName().Name.ToLowerInvariant();
			AppLabel = AppAssembly.GetName().Name;
			AppTheme = null;
			providerAuthorities = new HashSet<string>(StringComparer.Ordinal);

			using (var stream = AppAssembly.GetManifestResourceStream("AndroidManifest.xml"))
			{
				if (stream == null)
				{
					return;
				}

				var doc = XDocument.Load(stream);
				var android = XNamespace.Get(ResourceTable.AndroidNs);
				PackageName = (string)doc.Root.Attribute("package") ?? PackageName;
				var application = doc.Root.Element("application");
				if (application != null)
				{
					var label = (string)application.Attribute(android + "label");
					if (label != null)
					{
						AppLabel = label.StartsWith("@", StringComparison.Ordinal) ? ResourceTable.GetString(ResourceTable.ResolveReference(label)) : label;
					}

					AppTheme = (string)application.Attribute(android + "theme");
					foreach (var provider in application.Elements("provider"))
					{
						var authorities = (string)provider.Attribute(android + "authorities") ?? string.Empty;
						foreach (var authority in authorities.Split(';'))
						{
							providerAuthorities.Add(authority.Trim().Replace("${applicationId}", PackageName));
						}
					}
				}
			}
		}

		internal static bool HasProvider(string authority)
		{
			return providerAuthorities.Contains(authority);
		}

		/// <summary>Whether an activity with this theme (else the app's) gets a window action bar.</summary>
		internal static bool ThemeHasActionBar(string theme)
		{
			theme = theme ?? AppTheme;
			if (theme == null)
			{
				return true;
			}

			for (var depth = 0; depth < 20 && theme != null; depth++)
			{
				// The action bar is decided from the text of theme and style names, plus
				// windowActionBar and windowNoTitle items in the app's own styles, following
				// parents up to 20 levels deep. Android resolves the theme's attributes instead.
				// Here any platform theme without NoActionBar or NoTitleBar in its name counts as
				// having an action bar, and so does a style not found in the app's resources.
				if (theme.IndexOf("NoActionBar", StringComparison.Ordinal) >= 0 || theme.IndexOf("NoTitleBar", StringComparison.Ordinal) >= 0)
				{
					return false;
				}

				if (theme.StartsWith("@android:", StringComparison.Ordinal) || theme.StartsWith("android:", StringComparison.Ordinal))
				{
					return true;
				}

				var name = theme.StartsWith("@style/", StringComparison.Ordinal) ? theme.Substring("@style/".Length) : theme;
				var style = ResourceTable.GetValue("style", name);
				if (style == null)
				{
					return true;
				}

				foreach (var item in style.Elements("item"))
				{
					var itemName = (string)item.Attribute("name");
					var value = item.Value.Trim();
					if ((itemName == "windowActionBar" && value == "false") || ((itemName == "windowNoTitle" || itemName == "android:windowNoTitle") && value == "true"))
					{
						return false;
					}
				}

				var parent = (string)style.Attribute("parent");
				if (parent == null && name.Contains("."))
				{
					parent = name.Substring(0, name.LastIndexOf('.'));
				}

				theme = parent;
			}

			return true;
		}

		internal static ISharedPreferences GetSharedPreferences(string name)
		{
			lock (preferences)
			{
				SharedPreferences prefs;
				if (!preferences.TryGetValue(name, out prefs))
				{
					prefs = new SharedPreferences(name, DataPath);
					preferences[name] = prefs;
				}

				return prefs;
			}
		}

		// ---- The main thread ----

		internal static bool OnMainThread
		{
			get { return uiDepth > 0; }
		}

		/// <summary>Runs on the main thread now when called there, else posts to its queue (Activity.RunOnUiThread).</summary>
		internal static void RunOnUiThread(Action action)
		{
			if (OnMainThread)
			{
				action();
			}
			else
			{
				Post(action, 0);
			}
		}

		/// <summary>Posts work to the main thread's queue.</summary>
		internal static void Post(Action action, long delayMillis)
		{
			lock (queueLock)
			{
				queue.Add(new Posted { Due = Environment.TickCount64 + Math.Max(0, delayMillis), Sequence = sequence++, Action = action });
			}

			queueSignal.Set();
		}

		/// <summary>Runs an action as the main thread (the caller's thread becomes it for the call), then the queue.</summary>
		public static void RunOnMainThread(Action action)
		{
			Execute(action);
			Pump();
		}

		private static void Execute(Action action)
		{
			lock (uiLock)
			{
				var previous = SynchronizationContext.Current;
				uiDepth++;
				SynchronizationContext.SetSynchronizationContext(mainContext);
				try
				{
					action();
				}
				catch (DeviceException)
				{
					throw;
				}
				catch (Exception e)
				{
					// The exception is recorded and logged, and control returns to the caller.
					// Queued main-thread work and later device commands go on running afterwards,
					// whereas on Android the app's process would end here.
					ReportCrash(e);
				}
				finally
				{
					SynchronizationContext.SetSynchronizationContext(previous);
					uiDepth--;
				}
			}
		}

		private static void ReportCrash(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}

			lock (crashes)
			{
				crashes.Add(e);
			}

			Console.Error.WriteLine("FATAL EXCEPTION: main");
			Console.Error.WriteLine(e);
		}

		/// <summary>Runs the main thread's due work, then lays out the windows. Returns the number of pieces of work run.</summary>
		public static int Pump()
		{
			var count = 0;
			while (true)
			{
				Posted next = null;
				lock (queueLock)
				{
					var now = Environment.TickCount64;
					foreach (var item in queue)
					{
						if (item.Due <= now && (next == null || item.Sequence < next.Sequence))
						{
							next = item;
						}
					}

					if (next != null)
					{
						queue.Remove(next);
					}
				}

				if (next == null)
				{
					break;
				}

				count++;
				Execute(next.Action);
				Execute(LayoutPass);
			}

			Execute(LayoutPass);
			return count;
		}

		private static bool HasWorkDueWithin(long millis)
		{
			lock (queueLock)
			{
				var limit = Environment.TickCount64 + millis;
				return queue.Any(p => p.Due <= limit);
			}
		}

		// Pool threads that were busy before the app was loaded (a host's own, such as a test runner's) are not the app's work.
		private static int hostBusyThreads;

		private static int BusyPoolThreads()
		{
			int maxWorkers, maxIo, freeWorkers, freeIo;
			ThreadPool.GetMaxThreads(out maxWorkers, out maxIo);
			ThreadPool.GetAvailableThreads(out freeWorkers, out freeIo);
			var busy = (maxWorkers - freeWorkers) + (maxIo - freeIo);
			if (Thread.CurrentThread.IsThreadPoolThread)
			{
				busy--;
			}

			return busy;
		}

		/// <summary>
		/// Runs the main thread's queue until the app is idle: no work due soon on the main thread and no work on the
		/// thread pool (the app's background tasks and their network calls). False if it is still busy at the timeout.
		/// </summary>
		public static bool WaitIdle(int timeoutMillis = 30000)
		{
			var watch = Stopwatch.StartNew();
			var quiet = 0;
			while (watch.ElapsedMilliseconds < timeoutMillis)
			{
				var ran = Pump();
				var busy = ran > 0 || HasWorkDueWithin(1500) || BusyPoolThreads() > hostBusyThreads || ThreadPool.PendingWorkItemCount > 0;
				if (!busy)
				{
					if (++quiet >= 3)
					{
						return true;
					}
				}
				else
				{
					quiet = 0;
				}

				queueSignal.WaitOne(15);
			}

			return false;
		}

		/// <summary>Runs the main thread's queue until the condition holds (checked on the main thread) or the time is up.</summary>
		public static bool WaitUntil(Func<bool> condition, int timeoutMillis = 30000)
		{
			var watch = Stopwatch.StartNew();
			while (true)
			{
				Pump();
				var result = false;
				Execute(() => result = condition());
				if (result)
				{
					return true;
				}

				if (watch.ElapsedMilliseconds >= timeoutMillis)
				{
					return false;
				}

				queueSignal.WaitOne(15);
			}
		}

		private sealed class MainThreadContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state)
			{
				Device.Post(() => d(state), 0);
			}

			public override void Send(SendOrPostCallback d, object state)
			{
				if (OnMainThread)
				{
					d(state);
				}
				else
				{
					using (var done = new ManualResetEventSlim())
					{
						Device.Post(() =>
						{
							try
							{
								d(state);
							}
							finally
							{
								done.Set();
							}
						}, 0);
						done.Wait();
					}
				}
			}

			public override SynchronizationContext CreateCopy()
			{
				return this;
			}
		}

		/// <summary>The traversal after each piece of main-thread work: adapter views build their rows, the options menu is made.</summary>
		private static void LayoutPass()
		{
			foreach (var activity in stack.ToList())
			{
				if (activity.Decor != null && activity.State != ActivityState.Destroyed)
				{
					activity.Decor.Layout();
				}
			}

			foreach (var dialog in dialogs.ToList())
			{
				dialog.Decor.Layout();
			}

			var top = CurrentActivity;
			if (top != null && top.State == ActivityState.Resumed && top.OptionsMenuInvalid)
			{
				top.OptionsMenuInvalid = false;
				var menu = new Menu();
				var show = top.CreateOptionsMenu(menu);
				if (show)
				{
					show = top.PrepareOptionsMenu(menu);
				}

				top.OptionsMenu = menu;
				top.OptionsMenuShown = show;
			}
		}

		// ---- Activities ----

		/// <summary>Which activity handles an intent: one of the app's, or an app of the device; null if none.</summary>
		internal static ComponentName Resolve(Intent intent)
		{
			var target = ResolveAppActivity(intent);
			if (target != null)
			{
				return new ComponentName(PackageName, Java.Lang.Class.JavaName(target));
			}

			var app = DeviceApp(intent);
			return app == null ? null : new ComponentName(app, app + ".Main");
		}

		private static Type ResolveAppActivity(Intent intent)
		{
			if (intent.ComponentType != null)
			{
				return intent.ComponentType;
			}

			if (intent.Component != null)
			{
				return Java.Lang.Class.ForName(intent.Component.ClassName);
			}

			if (intent.Action == null || AppAssembly == null)
			{
				return null;
			}

			Type[] types;
			try
			{
				types = AppAssembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types.Where(t => t != null).ToArray();
			}

			return types.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
				&& t.GetCustomAttributes<IntentFilterAttribute>(false).Any(f => f.Actions != null && f.Actions.Contains(intent.Action)));
		}

		/// <summary>The apps of the device: phone, mail, maps and browser, camera.</summary>
		private static string DeviceApp(Intent intent)
		{
			var scheme = intent.Data == null ? null : intent.Data.Scheme;
			// Which outside app handles an intent comes from a fixed table of actions and URI
			// schemes, not from the apps installed. For example, a SEND intent always goes to the
			// mail app, and a CHOOSER intent always resolves to "android". An intent outside the
			// table throws ActivityNotFoundException in StartActivity.
			switch (intent.Action)
			{
				case "android.intent.action.CALL":
				case Intent.ActionDial:
					return scheme == "tel" ? "com.android.phone" : null;
				case Intent.ActionSendto:
					return scheme == "mailto" || scheme == "smsto" || scheme == "sms" ? "com.android.email" : null;
				case "android.intent.action.SEND":
					return "com.android.email";
				case Intent.ActionView:
					if (scheme == "geo")
					{
						return "com.android.maps";
					}

					if (scheme == "http" || scheme == "https")
					{
						return "com.android.browser";
					}

					if (scheme == "tel")
					{
						return "com.android.phone";
					}

					if (scheme == "mailto")
					{
						return "com.android.email";
					}

					return null;
				case Android.Provider.MediaStore.ActionImageCapture:
					return "com.android.camera";
				case "android.intent.action.CHOOSER":
					return "android";
				default:
					return null;
			}
		}

		internal static void StartActivity(Context from, Intent intent, int requestCode)
		{
			if (intent == null)
			{
				throw new ArgumentNullException("intent");
			}

			var copy = new Intent(intent);
			var caller = from as Activity;
			if (ResolveAppActivity(copy) == null)
			{
				var app = DeviceApp(copy);
				if (app == null)
				{
					throw new ActivityNotFoundException("No Activity found to handle " + copy);
				}

				lock (intents)
				{
					intents.Add(copy);
				}

				if (copy.Action == Android.Provider.MediaStore.ActionImageCapture && requestCode >= 0 && caller != null)
				{
					Post(() => TakePicture(caller, copy, requestCode), 0);
				}

				return;
			}

			Post(() => Launch(caller, copy, requestCode), 0);
		}

		/// <summary>The camera app: it covers the caller, writes a small picture to the output URI and returns OK.</summary>
		private static void TakePicture(Activity caller, Intent intent, int requestCode)
		{
			if (caller.State == ActivityState.Destroyed)
			{
				return;
			}

			var covering = caller == CurrentActivity && caller.State == ActivityState.Resumed;
			if (covering)
			{
				caller.PerformPause();
				caller.PerformStop();
			}

			var output = intent.GetExtra(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri;
			// When ExtraOutput holds no URI with a local path, this camera returns Canceled with
			// no data. Android's camera app returns OK in that case, with a small thumbnail bitmap
			// in the "data" extra. When there is a path, a blank 64 by 48 JPEG is written there.
			var result = Result.Canceled;
			if (output != null && output.LocalPath != null)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(output.LocalPath));
				File.WriteAllBytes(output.LocalPath, Android.Graphics.BlankJpeg.Create(64, 48, 160));
				result = Result.Ok;
			}

			if (covering)
			{
				caller.PerformRestart();
				caller.PerformStart();
				caller.PerformActivityResult(requestCode, result, null);
				Resume(caller);
			}
			else
			{
				caller.PerformActivityResult(requestCode, result, null);
			}
		}

		private static Activity Create(Type type, Intent intent)
		{
			Activity activity;
			try
			{
				activity = (Activity)Activator.CreateInstance(type);
			}
			catch (MissingMethodException)
			{
				throw new InvalidOperationException("Unable to instantiate activity " + type.FullName + ": no public empty constructor");
			}

			activity.Intent = intent;
			return activity;
		}

		private static void Launch(Activity caller, Intent intent, int requestCode)
		{
			var type = ResolveAppActivity(intent);
			var attribute = type.GetCustomAttribute<ActivityAttribute>(false) ?? new ActivityAttribute();
			var flags = intent.Flags;
			var top = CurrentActivity;

			if ((flags & ActivityFlags.ClearTask) != 0 && (flags & ActivityFlags.NewTask) != 0)
			{
				var all = stack.ToList();
				var created = CreateAndShow(type, intent, caller, requestCode);
				foreach (var old in all.AsEnumerable().Reverse())
				{
					old.IsFinishing = true;
					stack.Remove(old);
					Destroy(old);
				}

				return;
			}

			var existing = stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
			var singleTop = (flags & ActivityFlags.SingleTop) != 0 || attribute.LaunchMode == LaunchMode.SingleTop;

			if (existing != null && (flags & ActivityFlags.ClearTop) != 0)
			{
				foreach (var above in stack.Skip(stack.IndexOf(existing) + 1).Reverse().ToList())
				{
					above.IsFinishing = true;
				}

				if (singleTop)
				{
					BringToFront(existing, intent, true);
				}
				else
				{
					existing.IsFinishing = true;
					var fresh = CreateAndShow(type, intent, caller, requestCode);
				}

				foreach (var finished in stack.Where(a => a.IsFinishing).Reverse().ToList())
				{
					stack.Remove(finished);
					Destroy(finished);
				}

				return;
			}

			if (existing != null && (flags & ActivityFlags.ReorderToFront) != 0)
			{
				BringToFront(existing, intent, true);
				return;
			}

			if (top != null && top.GetType() == type && singleTop && !top.IsFinishing)
			{
				BringToFront(top, intent, true);
				return;
			}

			CreateAndShow(type, intent, caller, requestCode);
		}

		private static Activity CreateAndShow(Type type, Intent intent, Activity caller, int requestCode)
		{
			var previous = CurrentActivity;
			if (previous != null && previous.State == ActivityState.Resumed)
			{
				previous.PerformPause();
			}

			var activity = Create(type, intent);
			if (requestCode >= 0 && caller != null)
			{
				activity.ResultTarget = caller;
				activity.RequestCode = requestCode;
			}

			stack.Add(activity);
			CloseMenus();
			try
			{
				// The saved-state bundle is always null here, because activities are never
				// recreated from saved state. On Android, an activity recreated after a
				// configuration change or after its process was killed gets back the bundle it
				// saved.
				activity.PerformCreate(null);
				activity.PerformStart();
				activity.PerformPostCreate(null);
				Resume(activity);
			}
			catch (Exception)
			{
				// The activity crashed while it came up: it is gone, and the one below comes back.
				stack.Remove(activity);
				activity.State = ActivityState.Destroyed;
				if (previous != null && stack.Contains(previous) && previous.State == ActivityState.Paused)
				{
					Resume(previous);
				}

				throw;
			}

			if (previous != null && previous != activity && (previous.State == ActivityState.Paused || previous.State == ActivityState.Started))
			{
				previous.PerformStop();
			}

			if (previous != null && previous.IsFinishing && stack.Contains(previous))
			{
				stack.Remove(previous);
				Destroy(previous);
			}

			return activity;
		}

		private static void BringToFront(Activity activity, Intent intent, bool newIntent)
		{
			var previous = CurrentActivity;
			if (previous == activity)
			{
				if (activity.State == ActivityState.Resumed)
				{
					activity.PerformPause();
				}

				if (newIntent)
				{
					activity.PerformNewIntent(intent);
				}

				Resume(activity);
				return;
			}

			if (previous != null && previous.State == ActivityState.Resumed)
			{
				previous.PerformPause();
			}

			stack.Remove(activity);
			stack.Add(activity);
			CloseMenus();
			if (newIntent)
			{
				activity.PerformNewIntent(intent);
			}

			if (activity.State == ActivityState.Stopped)
			{
				activity.PerformRestart();
				activity.PerformStart();
			}

			DeliverResults(activity);
			Resume(activity);

			if (previous != null && previous.State == ActivityState.Paused)
			{
				previous.PerformStop();
			}
		}

		private static void Resume(Activity activity)
		{
			activity.PerformResume();
			activity.Decor.SetAttached(true);
			activity.InvalidateOptionsMenu();
		}

		private static void Destroy(Activity activity)
		{
			if (activity.State == ActivityState.Destroyed)
			{
				return;
			}

			if (activity.State == ActivityState.Resumed)
			{
				activity.PerformPause();
			}

			if (activity.State == ActivityState.Paused || activity.State == ActivityState.Started || activity.State == ActivityState.Created)
			{
				if (activity.State != ActivityState.Created)
				{
					activity.PerformStop();
				}
			}

			foreach (var dialog in dialogs.Where(d => d.OwnerActivity == activity).ToList())
			{
				dialogs.Remove(dialog);
				dialog.Decor.SetAttached(false);
			}

			activity.PerformDestroy();
			if (activity.Decor != null)
			{
				activity.Decor.SetAttached(false);
			}

			if (FocusedView != null && FocusedView.RootView == activity.Decor)
			{
				FocusedView = null;
			}

			if (activity.ResultTarget != null && activity.RequestCode >= 0)
			{
				List<KeyValuePair<int, Activity>> list;
				if (!pendingResults.TryGetValue(activity.ResultTarget, out list))
				{
					list = new List<KeyValuePair<int, Activity>>();
					pendingResults[activity.ResultTarget] = list;
				}

				list.Add(new KeyValuePair<int, Activity>(activity.RequestCode, activity));
			}
		}

		private static void DeliverResults(Activity target)
		{
			List<KeyValuePair<int, Activity>> list;
			if (pendingResults.TryGetValue(target, out list))
			{
				pendingResults.Remove(target);
				foreach (var pair in list)
				{
					target.PerformActivityResult(pair.Key, pair.Value.ResultCode, pair.Value.ResultData);
				}
			}
		}

		internal static void Finish(Activity activity)
		{
			if (activity.IsFinishing)
			{
				return;
			}

			activity.IsFinishing = true;
			Post(() => FinishNow(activity), 0);
		}

		private static void FinishNow(Activity activity)
		{
			if (!stack.Contains(activity))
			{
				return;
			}

			var wasTop = activity == CurrentActivity;
			if (activity.State == ActivityState.Resumed)
			{
				activity.PerformPause();
			}

			stack.Remove(activity);
			CloseMenus();

			// The result is kept for its target before the activity below comes back.
			if (activity.ResultTarget != null && activity.RequestCode >= 0)
			{
				List<KeyValuePair<int, Activity>> list;
				if (!pendingResults.TryGetValue(activity.ResultTarget, out list))
				{
					list = new List<KeyValuePair<int, Activity>>();
					pendingResults[activity.ResultTarget] = list;
				}

				list.Add(new KeyValuePair<int, Activity>(activity.RequestCode, activity));
				activity.RequestCode = -1;
			}

			if (wasTop)
			{
				var next = CurrentActivity;
				if (next != null && !next.IsFinishing)
				{
					if (next.State == ActivityState.Stopped)
					{
						next.PerformRestart();
						next.PerformStart();
					}

					DeliverResults(next);
					Resume(next);
				}
			}

			Destroy(activity);
			if (stack.Count == 0)
			{
				AppClosed = true;
			}
		}

		// ---- Windows: dialogs, menus, toasts ----

		internal static void ShowDialog(Dialog dialog)
		{
			if (!dialogs.Contains(dialog))
			{
				dialogs.Add(dialog);
			}

			dialog.Decor.SetAttached(true);
		}

		internal static void HideDialog(Dialog dialog)
		{
			dialogs.Remove(dialog);
			dialog.Decor.SetAttached(false);
		}

		internal static void ShowToast(string text)
		{
			lock (toasts)
			{
				toasts.Add(text ?? string.Empty);
			}
		}

		private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<View, object> contextMenuOwners = new System.Runtime.CompilerServices.ConditionalWeakTable<View, object>();

		/// <summary>RegisterForContextMenu: a long press on the view opens a context menu made by the owner (activity or fragment).</summary>
		internal static void RegisterContextMenu(View view, object owner)
		{
			contextMenuOwners.Remove(view);
			contextMenuOwners.Add(view, owner);
			view.LongClickable = true;
		}

		/// <summary>Opens the context menu of a view (or of the registered view above it); false if it has none.</summary>
		internal static bool ShowContextMenuFor(View view, IContextMenuContextMenuInfo menuInfo)
		{
			object owner = null;
			var target = view;
			while (target != null && !contextMenuOwners.TryGetValue(target, out owner))
			{
				target = target.ParentGroup;
			}

			if (owner == null)
			{
				return false;
			}

			var menu = new ContextMenu { TargetView = target, MenuInfo = menuInfo };
			var activity = owner as Activity;
			if (activity != null)
			{
				activity.OnCreateContextMenu(menu, target, menuInfo);
			}
			else
			{
				var fragment = owner as Android.Support.V4.App.Fragment;
				if (fragment != null)
				{
					fragment.OnCreateContextMenu(menu, target, menuInfo);
				}
			}

			if (menu.Size() == 0)
			{
				return false;
			}

			OpenContextMenu = menu;
			return true;
		}

		private static void CloseMenus()
		{
			OpenContextMenu = null;
		}

		internal static void CloseContextMenu()
		{
			OpenContextMenu = null;
		}
	}
}

namespace Android.Content
{
	/// <summary>
	/// In this stub the exception derives from System.Exception. In Mono.Android it derives from
	/// Android.Util.AndroidRuntimeException, a Java exception, so a catch clause for
	/// Java.Lang.RuntimeException catches it on a device but not here.
	/// </summary>
	public class ActivityNotFoundException : Exception
	{
		public ActivityNotFoundException(string message) : base(message)
		{
		}
	}
}
