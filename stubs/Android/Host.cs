// Stand-in for Android (Mono.Android) used to run the app on this machine: the host (manifest, UI thread, lifecycle, windows, input).
// It owns the UI thread (a message queue with a SynchronizationContext), starts the Application class and the launcher
// activity like Android does, and delivers the user's touches, typing and keys.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.Host
{
    /// <summary>What the host needs from AndroidManifest.xml.</summary>
    internal sealed class Manifest
    {
        public string Package = "app.package", VersionName = "1.0", ApplicationClass, LauncherActivity;
        public int VersionCode = 1;
        public readonly HashSet<string> Authorities = new HashSet<string>();

        public static Manifest Load(string path)
        {
            var m = new Manifest();
            // When AndroidManifest.xml is missing, this returns the defaults: package
            // "app.package", version 1.0 with code 1, no application class and no launcher
            // activity. An Android app cannot be built or installed without a manifest.
            if (!File.Exists(path)) return m;
            XNamespace a = XmlAttributeSet.AndroidNs;
            var root = XDocument.Load(path).Root;
            m.Package = (string)root.Attribute("package") ?? m.Package;
            m.VersionName = (string)root.Attribute(a + "versionName") ?? m.VersionName;
            if (int.TryParse((string)root.Attribute(a + "versionCode"), out int code)) m.VersionCode = code;
            var app = root.Element("application");
            m.ApplicationClass = (string)app?.Attribute(a + "name");
            foreach (var act in app?.Elements("activity") ?? Enumerable.Empty<XElement>())
                foreach (var filter in act.Elements("intent-filter"))
                    if (filter.Elements("action").Any(x => (string)x.Attribute(a + "name") == Intent.ActionMain)
                        && filter.Elements("category").Any(x => (string)x.Attribute(a + "name") == Intent.CategoryLauncher))
                        m.LauncherActivity ??= (string)act.Attribute(a + "name");
            foreach (var p in app?.Elements("provider") ?? Enumerable.Empty<XElement>())
                foreach (var auth in ((string)p.Attribute(a + "authorities") ?? "").Split(';'))
                    m.Authorities.Add(auth.Replace("${applicationId}", m.Package));
            return m;
        }
    }

    /// <summary>The UI thread: one thread, one queue of (due time, order) messages.</summary>
    internal sealed class UiLoop : IDisposable
    {
        readonly PriorityQueue<Action, (long due, long seq)> queue = new PriorityQueue<Action, (long, long)>();
        readonly object gate = new object();
        readonly Thread thread;
        readonly Action<Exception> onCrash;
        long seq;
        bool quit;

        public UiLoop(Action<Exception> onCrash)
        {
            this.onCrash = onCrash;
            thread = new Thread(Loop) { IsBackground = true, Name = "UI Thread" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public void Post(Action action, long delayMs)
        {
            lock (gate)
            {
                queue.Enqueue(action, (System.Environment.TickCount64 + Math.Max(0, delayMs), seq++));
                Monitor.PulseAll(gate);
            }
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiSyncContext(this));
            while (true)
            {
                Action next;
                lock (gate)
                {
                    while (true)
                    {
                        if (quit) return;
                        if (queue.TryPeek(out _, out var p))
                        {
                            long wait = p.due - System.Environment.TickCount64;
                            if (wait <= 0) { next = queue.Dequeue(); break; }
                            Monitor.Wait(gate, (int)Math.Min(wait, int.MaxValue));
                        }
                        else Monitor.Wait(gate);
                    }
                }
                // If a message throws, the exception goes to onCrash and the loop carries on with
                // the next message. On Android, an uncaught exception on the main thread ends the
                // app's process.
                try { next(); }
                catch (Exception e) { onCrash(e); }
            }
        }

        public void Dispose()
        {
            lock (gate) { quit = true; Monitor.PulseAll(gate); }
            if (!IsCurrent) thread.Join(2000);
        }
    }

    internal sealed class UiSyncContext : SynchronizationContext
    {
        readonly UiLoop loop;
        public UiSyncContext(UiLoop loop) { this.loop = loop; }
        public override void Post(SendOrPostCallback d, object state) => loop.Post(() => d(state), 0);
        public override void Send(SendOrPostCallback d, object state)
        {
            if (loop.IsCurrent) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                loop.Post(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, 0);
                done.Wait();
                if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            }
        }
        public override SynchronizationContext CreateCopy() => this;
    }

    /// <summary>Plays Android's part for one app: screen, UI thread, lifecycle, windows, touches and keys.</summary>
    public class AndroidHost : IDisposable
    {
        static AndroidHost current;
        readonly UiLoop loop;
        readonly bool ownsDataDir;
        readonly Context baseContext = new ContextImpl();
        readonly Dictionary<string, SharedPreferencesFile> prefs = new Dictionary<string, SharedPreferencesFile>();
        readonly List<Dialog> dialogs = new List<Dialog>();
        readonly List<Intent> intents = new List<Intent>();
        readonly List<string> toasts = new List<string>();
        readonly List<(string text, long until, bool printed)> shownToasts = new List<(string, long, bool)>();
        Exception crash;
        bool traversalScheduled, stopped;
        int screenWidth, screenHeight;
        const int StatusBarDp = 24;

        public AndroidHost(Assembly app, bool tablet = false, string dataDir = null)
        {
            AppAssembly = app ?? throw new ArgumentNullException(nameof(app));
            Tablet = tablet;
            ownsDataDir = dataDir == null;
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "android-host-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            // Screen size and density are fixed by mode. A phone is 1080×1920 px at density 3 (480
            // dpi), and a tablet is 1600×2560 px at density 2 (320 dpi). Android instead reports
            // the real device's display.
            screenWidth = tablet ? 1600 : 1080;
            screenHeight = tablet ? 2560 : 1920;
            Metrics = new DisplayMetrics();
            Config = new Configuration();
            UpdateDisplay();
            current = this;
            Table = new ResourceTable(app, Path.Combine(System.AppContext.BaseDirectory, "Resources"));
            Manifest = Manifest.Load(Path.Combine(System.AppContext.BaseDirectory, "AndroidManifest.xml"));
            Resources = new Resources(this);
            PackageManager = new PackageManager();
            Assets = new AssetManager();
            InputMethodManager = new InputMethodManager(this);
            LocationManager = new Android.Locations.LocationManager();
            loop = new UiLoop(OnCrash);
        }

        public static AndroidHost Current => current;
        internal static AndroidHost Require() => current ?? throw new InvalidOperationException("No AndroidHost is running (create one before using Android types).");

        // ------------------------------------------------------------------ state
        internal readonly Assembly AppAssembly;
        internal readonly bool Tablet;
        internal readonly string DataDir;
        internal readonly DisplayMetrics Metrics;
        internal readonly Configuration Config;
        internal readonly ResourceTable Table;
        internal readonly Manifest Manifest;
        internal readonly Resources Resources;
        internal readonly PackageManager PackageManager;
        internal readonly AssetManager Assets;
        internal readonly InputMethodManager InputMethodManager;
        internal readonly Android.Locations.LocationManager LocationManager;
        internal Application App;
        internal Context AppContext => (Context)App ?? baseContext;
        internal bool KeyboardShown;
        internal bool IsUiThread => loop.IsCurrent;

        public Activity Activity { get; private set; }
        public IList<Intent> StartedIntents { get { lock (intents) return intents.ToList(); } }
        public IList<string> Toasts { get { lock (toasts) return toasts.ToList(); } }
        public IList<Dialog> Dialogs => Run(() => dialogs.ToList());
        public bool LocationEnabled { get; set; } = true;
        /// <summary>The last frame drawn for the activity's window (recorded calls, no pixels).</summary>
        public Canvas LastFrame => Activity?.Window?.LastFrame;

        void UpdateDisplay()
        {
            float density = Tablet ? 2f : 3f;
            Metrics.WidthPixels = screenWidth; Metrics.HeightPixels = screenHeight;
            Metrics.Density = density; Metrics.ScaledDensity = density;
            Metrics.DensityDpi = (int)(density * 160); Metrics.Xdpi = Metrics.Ydpi = density * 160;
            Config.Orientation = screenWidth > screenHeight ? Android.Content.Res.Orientation.Landscape : Android.Content.Res.Orientation.Portrait;
            Config.ScreenWidthDp = (int)(screenWidth / density);
            // The status bar is a fixed 24 dp, which is 72 px at density 3. That gives a phone a
            // ScreenHeightDp of (1920 − 72) / 3 = 616. On Android, the status bar height comes
            // from the system and differs between devices.
            Config.ScreenHeightDp = (int)((screenHeight - StatusBarDp * density) / density);
            Config.SmallestScreenWidthDp = (int)(Math.Min(screenWidth, screenHeight) / density);
            Config.ScreenLayout = Tablet ? ScreenLayout.SizeXlarge : ScreenLayout.SizeNormal;
            Config.DensityDpi = Metrics.DensityDpi;
        }

        int StatusBarPx => (int)(StatusBarDp * Metrics.Density);
        internal void VisibleDisplayFrame(Rect r) => r.Set(0, StatusBarPx, screenWidth, screenHeight);

        internal Java.IO.File Dir(string name)
        {
            string path = Path.Combine(DataDir, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        internal ISharedPreferences GetPreferences(string name)
        {
            lock (prefs)
            {
                if (!prefs.TryGetValue(name, out var p))
                    prefs[name] = p = new SharedPreferencesFile(Path.Combine(DataDir, "shared_prefs", name + ".xml"));
                return p;
            }
        }

        /// <summary>
        /// Only a fixed list of layout folders is tried, most specific first. For example, a
        /// landscape tablet tries layout-sw600dp-land, layout-sw600dp, layout-large, layout-land,
        /// then layout. Android picks among every resource qualifier (language, night mode, API
        /// level and others) using its own matching rules.
        /// </summary>
        internal string LayoutPath(string name)
        {
            var dirs = new List<string>();
            bool land = Config.Orientation == Android.Content.Res.Orientation.Landscape;
            if (Tablet) { if (land) dirs.Add("layout-sw600dp-land"); dirs.Add("layout-sw600dp"); dirs.Add("layout-large"); }
            if (land) dirs.Add("layout-land");
            dirs.Add("layout");
            return dirs.Select(d => Path.Combine(Table.ResourceDir, d, name + ".xml")).FirstOrDefault(File.Exists);
        }

        /// <summary>Another app's activity comes to the front: it is recorded, and ours is paused and stopped (Back or Resume brings it back).</summary>
        internal void RecordIntent(Intent intent)
        {
            // Nothing resolves or starts the intent; it is only added to the list. On Android, the
            // system launches the matching activity, and an intent that no app handles throws
            // ActivityNotFoundException.
            lock (intents) intents.Add(intent);
            Post(() =>
            {
                var a = Activity;
                if (a == null || stopped || a.IsFinishing) return;
                a.PerformPause();
                a.PerformSaveInstanceState(new Bundle());
                a.PerformStop();
                stopped = true;
                inFront = intent;
            }, 0);
        }

        Intent inFront;

        internal void ShowToast(string text, ToastLength length)
        {
            lock (toasts)
            {
                toasts.Add(text);
                shownToasts.Add((text, System.Environment.TickCount64 + (length == ToastLength.Long ? 3500 : 2000), false));
            }
        }

        internal void Log(string level, string tag, string message)
        {
            // Log lines are written to standard error only when ANDROID_HOST_LOG is "1"; otherwise
            // they are dropped. Android keeps every level in logcat.
            if (System.Environment.GetEnvironmentVariable("ANDROID_HOST_LOG") == "1") Console.Error.WriteLine($"{level}/{tag}: {message}");
        }

        internal void AddDialog(Dialog d) { dialogs.Remove(d); dialogs.Add(d); }
        internal void RemoveDialog(Dialog d) => dialogs.Remove(d);

        void OnCrash(Exception e)
        {
            Console.Error.WriteLine("[host] the app crashed on the UI thread: " + e);
            lock (loop) crash ??= e;
        }

        void ThrowIfCrashed()
        {
            Exception c;
            lock (loop) { c = crash; crash = null; }
            if (c != null) throw new InvalidOperationException("The app crashed on the UI thread: " + c.Message, c);
        }

        // ------------------------------------------------------------------ UI thread
        internal void Post(Action action, long delayMs) => loop.Post(action, delayMs);

        public void Run(Action a) => Run<object>(() => { a(); return null; });

        public T Run<T>(Func<T> f)
        {
            ThrowIfCrashed();
            if (loop.IsCurrent) return f();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                loop.Post(() => { try { result = f(); } catch (Exception e) { error = e; } finally { done.Set(); } }, 0);
                if (!done.Wait(60000)) throw new TimeoutException("The UI thread did not answer within 60 s.");
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public void Wait(int ms)
        {
            if (ms > 0) Thread.Sleep(ms);
            Settle();
        }

        public bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            var sw = Stopwatch.StartNew();
            while (true)
            {
                Settle();
                if (Run(condition)) return true;
                if (sw.ElapsedMilliseconds > timeoutMs) return false;
                Thread.Sleep(25);
            }
        }

        void Settle()
        {
            Run(() => { });
            Run(TraverseNow);
            Run(() => { });
        }

        internal void ScheduleTraversal()
        {
            if (traversalScheduled) return;
            traversalScheduled = true;
            Post(TraverseNow, 16);
        }

        void TraverseNow()
        {
            traversalScheduled = false;
            if (Activity?.Window is Window w && w.IsAttached)
                w.Traverse(View.MeasureSpec.MakeMeasureSpec(screenWidth, MeasureSpecMode.Exactly),
                           View.MeasureSpec.MakeMeasureSpec(screenHeight - StatusBarPx, MeasureSpecMode.Exactly), screenWidth, screenHeight);
            foreach (var d in dialogs.ToList())
            {
                var dw = d.Window;
                int width = dw.LayoutWidth >= 0 ? Math.Min(dw.LayoutWidth, screenWidth) : (int)(screenWidth * 0.9);
                int hSpec = dw.LayoutHeight >= 0 ? View.MeasureSpec.MakeMeasureSpec(Math.Min(dw.LayoutHeight, screenHeight), MeasureSpecMode.Exactly)
                                                 : View.MeasureSpec.MakeMeasureSpec(screenHeight - StatusBarPx, MeasureSpecMode.AtMost);
                dw.Traverse(View.MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), hSpec, screenWidth, screenHeight);
            }
        }

        // ------------------------------------------------------------------ lifecycle
        /// <summary>Creates the manifest's Application class (OnCreate), then the launcher activity (OnCreate, OnStart, OnResume) and shows its window.</summary>
        public void Start()
        {
            Run(() =>
            {
                if (Activity != null) throw new InvalidOperationException("Start was already called.");
                var appType = Manifest.ApplicationClass == null ? null : FindType(Manifest.ApplicationClass, typeof(Application))
                    ?? throw new InvalidOperationException("AndroidManifest.xml names application class " + Manifest.ApplicationClass + ", which the app does not have.");
                if (appType != null)
                {
                    App = (Application)Construct(appType);
                    App.AttachBaseContext(new ContextImpl());
                    App.OnCreate();
                }
                var launcher = (Manifest.LauncherActivity == null ? null : FindType(Manifest.LauncherActivity, typeof(Activity)))
                    ?? SafeTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                    ?? throw new InvalidOperationException("No launcher activity: AndroidManifest.xml (" + Path.Combine(System.AppContext.BaseDirectory, "AndroidManifest.xml")
                                                          + ") has no activity with a MAIN/LAUNCHER intent-filter.");
                LaunchActivity(launcher, null);
            });
            Settle();
        }

        void LaunchActivity(Type type, Bundle savedState)
        {
            var act = (Activity)Construct(type);
            act.Attach(new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher));
            Activity = act;
            stopped = false;
            act.PerformCreate(savedState);
            act.PerformStart();
            act.PerformResume();
            act.Window.Attach();
            TraverseNow();
        }

        IEnumerable<Type> SafeTypes()
        {
            try { return AppAssembly.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        Type FindType(string name, Type baseType)
        {
            // When an exact full-name match fails, this also accepts a case-insensitive full name,
            // then a matching simple class name. So a manifest name that Android could not load,
            // such as the wrong case or the wrong namespace, can still find a class here.
            if (name.StartsWith(".")) name = Manifest.Package + name;
            var all = SafeTypes().Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract).ToList();
            return all.FirstOrDefault(t => t.FullName == name)
                ?? all.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
                ?? all.FirstOrDefault(t => t.Name == name.Substring(name.LastIndexOf('.') + 1));
        }

        static object Construct(Type t)
        {
            var ctor = t.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, System.Type.EmptyTypes, null);
            if (ctor != null) return ctor.Invoke(null);
            ctor = t.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }, null)
                ?? throw new InvalidOperationException(t.FullName + " has no constructor Android can use.");
            return ctor.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer });
        }

        internal void FinishActivity(Activity a)
        {
            if (a != Activity || a.IsDestroyed) return;
            if (!stopped) { a.PerformPause(); a.PerformStop(); stopped = true; }
            a.PerformDestroy();
            a.Window.Detach();
        }

        /// <summary>The app goes to the background: OnPause, OnSaveInstanceState, OnStop.</summary>
        public void Pause()
        {
            Run(() =>
            {
                var a = RequireActivity();
                if (stopped) throw new InvalidOperationException("The activity is already paused.");
                a.PerformPause();
                a.PerformSaveInstanceState(new Bundle());
                a.PerformStop();
                stopped = true;
            });
            Settle();
        }

        /// <summary>The app comes back: OnRestart, OnStart, OnResume.</summary>
        public void Resume()
        {
            Run(() =>
            {
                var a = RequireActivity();
                if (!stopped) throw new InvalidOperationException("The activity is not paused.");
                stopped = false;
                inFront = null;
                a.PerformRestart();
                a.PerformStart();
                a.PerformResume();
                a.Window.RequestTraversal(true);
            });
            Settle();
        }

        /// <summary>Turns the device. An activity locked to one orientation does not turn; one that declares
        /// ConfigurationChanges Orientation|ScreenSize gets OnConfigurationChanged, any other is recreated.</summary>
        public void Rotate()
        {
            Run(() =>
            {
                var a = RequireActivity();
                switch (a.RequestedOrientation)
                {
                    case ScreenOrientation.Portrait: case ScreenOrientation.Landscape: case ScreenOrientation.SensorPortrait:
                    case ScreenOrientation.SensorLandscape: case ScreenOrientation.ReversePortrait: case ScreenOrientation.ReverseLandscape:
                        Log("I", "host", "rotation ignored: the activity is locked to " + a.RequestedOrientation);
                        return;
                }
                (screenWidth, screenHeight) = (screenHeight, screenWidth);
                UpdateDisplay();
                var changes = a.GetType().GetCustomAttribute<ActivityAttribute>()?.ConfigurationChanges ?? 0;
                App?.OnConfigurationChanged(new Configuration(Config));
                if (changes.HasFlag(ConfigChanges.Orientation) && changes.HasFlag(ConfigChanges.ScreenSize))
                {
                    a.OnConfigurationChanged(new Configuration(Config));
                    a.Window.RequestTraversal(true);
                    foreach (var d in dialogs) d.Window.RequestTraversal(true);
                }
                else
                {
                    var saved = new Bundle();
                    if (!stopped) { a.PerformPause(); a.PerformSaveInstanceState(saved); a.PerformStop(); }
                    a.PerformDestroy();
                    a.Window.Detach();
                    LaunchActivity(a.GetType(), saved);
                }
            });
            Settle();
        }

        Activity RequireActivity() => Activity ?? throw new InvalidOperationException("Start has not been called.");

        public void Dispose()
        {
            loop.Dispose();
            if (current == this) current = null;
            if (ownsDataDir) try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }

        // ------------------------------------------------------------------ what is on the screen
        IEnumerable<Window> WindowsTopFirst()
        {
            for (int i = dialogs.Count - 1; i >= 0; i--) yield return dialogs[i].Window;
            if (Activity?.Window is Window w && w.IsAttached) yield return w;
        }

        /// <summary>Visible and given an area by the last layout (a view never laid out has none).</summary>
        static bool Shown(View v) => v.Visibility == ViewStates.Visible && v.Width > 0 && v.Height > 0
            && !(v.Parent is View p && (v.Right <= p.ScrollX || v.Left >= p.ScrollX + p.Width));   // not scrolled out sideways (a pager's other pages)

        static IEnumerable<View> VisibleTree(View v)
        {
            if (!Shown(v)) yield break;
            yield return v;
            if (v is ViewGroup g && !(v is Spinner))
                for (int i = 0; i < g.ChildCount; i++)
                    foreach (var c in VisibleTree(g.GetChildAt(i))) yield return c;
        }

        string IdName(int id) => id == View.NoId ? null : Table.Name("id", id);

        /// <summary>Visible views as indented text (dialogs and toasts first, as they are on top), then intents and the keyboard.</summary>
        public string Screen()
        {
            return Run(() =>
            {
                TraverseNow();
                var sb = new StringBuilder();
                for (int i = dialogs.Count - 1; i >= 0; i--)
                {
                    var d = dialogs[i];
                    sb.AppendLine("dialog " + d.GetType().Name + (string.IsNullOrEmpty(d.TitleText) ? "" : " \"" + d.TitleText + "\"") + (d.Cancelable ? "" : " (not cancelable)"));
                    foreach (var c in d.Window.ContentParent.Children) Dump(sb, c, 1);
                }
                long now = System.Environment.TickCount64;
                lock (toasts)
                {
                    for (int i = 0; i < shownToasts.Count; i++)
                    {
                        var t = shownToasts[i];
                        if (t.until >= now || !t.printed) { sb.AppendLine("toast \"" + t.text + "\""); shownToasts[i] = (t.text, t.until, true); }
                    }
                    shownToasts.RemoveAll(t => t.printed && t.until < now);
                }
                if (Activity != null)
                {
                    sb.AppendLine("activity " + Activity.GetType().Name + (Activity.IsDestroyed ? " (finished)" : inFront != null ? " (paused, behind " + (inFront.Action ?? "another activity") + ")" : stopped ? " (paused)" : ""));
                    if (!Activity.IsDestroyed)
                        foreach (var c in Activity.Window.Decor.Children)
                        {
                            if (c == Activity.Window.ContentParent) foreach (var cc in Activity.Window.ContentParent.Children) Dump(sb, cc, 1);
                            else Dump(sb, c, 1);
                        }
                }
                lock (intents) foreach (var intent in intents) sb.AppendLine("intent " + intent);
                if (KeyboardShown) sb.AppendLine("keyboard shown");
                return sb.ToString();
            });
        }

        void Dump(StringBuilder sb, View v, int depth)
        {
            if (!Shown(v)) return;
            sb.Append(new string(' ', depth * 2)).AppendLine(Describe(v));
            if (v is ViewGroup g && !(v is Spinner))
                for (int i = 0; i < g.ChildCount; i++) Dump(sb, g.GetChildAt(i), depth + 1);
        }

        string Describe(View v)
        {
            var parts = new List<string> { v.GetType().Name };
            if (IdName(v.Id) is string id) parts.Add(id);
            if (v is TextView t)
            {
                if (t.Text.Length > 0) parts.Add(Quote(t.Text));
                else if (!string.IsNullOrEmpty(t.Hint)) parts.Add("hint=" + Quote(t.Hint));
            }
            if (v is Spinner s && s.SelectedItemPosition >= 0 && s.ItemTexts() is IList<string> rows && s.SelectedItemPosition < rows.Count)
                parts.Add(Quote(rows[s.SelectedItemPosition] ?? "") + $" [{s.SelectedItemPosition + 1}/{rows.Count}]");
            if (v is ImageView iv && iv.Drawable != null) parts.Add("[" + DrawableName(iv.Drawable) + "]");
            if (v.Background != null && v.Background.ResourceId != 0) parts.Add("bg=" + DrawableName(v.Background));
            if (v is Button && v.Background is ColorDrawable cd) parts.Add("bg=" + ColorName(cd.Color));
            var states = new List<string>();
            if (!v.Enabled) states.Add("disabled");
            if (v is CompoundButton cb && cb.Checked) states.Add("checked");
            if (v.Selected) states.Add("selected");
            if (v.IsFocused) states.Add("focused");
            if (v is ImageView fv && fv.ColorFilter != null) states.Add("filtered");
            if (v is Android.Support.V4.Widget.SwipeRefreshLayout r && r.Refreshing) states.Add("refreshing");
            if (states.Count > 0) parts.Add("(" + string.Join(", ", states) + ")");
            return string.Join(" ", parts);
        }

        static string Quote(string s) => "\"" + s.Replace("\n", "\\n") + "\"";

        string DrawableName(Drawable d) =>
            d.ResourceId != 0 ? Table.Name("drawable", d.ResourceId) ?? Table.Name("mipmap", d.ResourceId) ?? "#" + d.ResourceId.ToString("x") : d.GetType().Name;

        static string ColorName(Color c)
        {
            foreach (var p in typeof(Color).GetProperties(BindingFlags.Public | BindingFlags.Static))
                if (p.PropertyType == typeof(Color) && (Color)p.GetValue(null) == c) return p.Name;
            return c.ToString();
        }

        /// <summary>A visible view by id name or text (the topmost window first).</summary>
        public View FindView(string idOrText) => Run(() => { TraverseNow(); return Find(idOrText); });

        View Find(string key)
        {
            foreach (var w in WindowsTopFirst())
            {
                var all = VisibleTree(w.Decor).ToList();
                var v = all.FirstOrDefault(x => IdName(x.Id) == key)
                    ?? all.FirstOrDefault(x => x is TextView t && t.Text == key)
                    ?? all.FirstOrDefault(x => x is TextView t && string.Equals(t.Text.Trim(), key.Trim(), StringComparison.OrdinalIgnoreCase))
                    ?? all.FirstOrDefault(x => x is TextView t && t.Text.Length == 0 && t.Hint == key);
                if (v != null) return v;
                var partial = all.Where(x => x is TextView t && t.Text.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0).Take(2).ToList();
                if (partial.Count == 1) return partial[0];
            }
            return null;
        }

        View FindForInput(string key)
        {
            TraverseNow();
            return FindForInput(Find(key) ?? throw new InvalidOperationException("No visible view \"" + key + "\"."));
        }

        View FindForInput(View v)
        {
            var top = WindowsTopFirst().FirstOrDefault();
            if (v.AttachedWindow != top)
                throw new InvalidOperationException("\"" + Describe(v) + "\" is behind the dialog " + (top?.Title ?? "") + "; touches go to the dialog.");
            BringIntoView(v);
            return v;
        }

        // ------------------------------------------------------------------ touches, typing, keys
        /// <summary>A tap (Down, Up) at the view's centre; a spinner row by its text selects that row.</summary>
        public void Tap(string idOrText)
        {
            Run(() =>
            {
                TraverseNow();
                if (Find(idOrText) == null && SelectSpinnerRow(idOrText)) return;
                var v = ControlFor(idOrText, Reacts);
                var (x, y) = Centre(v);
                Gesture(v, new[] { (MotionEventActions.Down, x, y), (MotionEventActions.Up, x, y) });
            });
            Settle();
        }

        bool SelectSpinnerRow(string text)
        {
            var top = WindowsTopFirst().FirstOrDefault();
            if (top == null) return false;
            foreach (var s in VisibleTree(top.Decor).OfType<Spinner>())
            {
                int index = s.ItemTexts().IndexOf(text);
                if (index < 0 || !s.Enabled) continue;
                BringIntoView(s);
                var (x, y) = Centre(s);
                Gesture(s, new[] { (MotionEventActions.Down, x, y), (MotionEventActions.Up, x, y) });
                s.SetSelection(index);
                return true;
            }
            return false;
        }

        /// <summary>Opens the spinner (a tap) and picks row n (0-based).</summary>
        public void Pick(string idOrText, int n)
        {
            Run(() =>
            {
                var s = ControlFor(idOrText, v => v is Spinner) as Spinner ?? throw new InvalidOperationException("\"" + idOrText + "\" is not a spinner.");
                if (!s.Enabled) throw new InvalidOperationException("The spinner \"" + idOrText + "\" is disabled.");
                if (n < 0 || n >= s.Count) throw new InvalidOperationException($"The spinner \"{idOrText}\" has {s.Count} rows; there is no row {n}.");
                var (x, y) = Centre(s);
                Gesture(s, new[] { (MotionEventActions.Down, x, y), (MotionEventActions.Up, x, y) });
                s.SetSelection(n);
            });
            Settle();
        }

        public void Swipe(string idOrText, bool up) => Swipe(idOrText, 0, up ? -400 : 400);

        /// <summary>A swipe of (dx, dy) px, 400 px up, down, left or right, starting at the view's centre; when the centre
        /// falls in a gap that nothing in the view takes touches in, the finger lands on the first part of it that does.</summary>
        public void Swipe(string idOrText, float dx, float dy)
        {
            Run(() =>
            {
                var v = FindForInput(idOrText);
                var (x, y) = Centre(v);
                bool Takes(View c) => c.Clickable || c.HasClickHandler || c.HasTouchHandler || c is AdapterView
                    || c.GetType().GetMethod(nameof(View.OnTouchEvent)).DeclaringType != typeof(View);
                bool Under(View c) { var (ox, oy) = Origin(c); return x >= ox && y >= oy && x < ox + c.Width && y < oy + c.Height; }
                if (!VisibleTree(v).Any(c => Takes(c) && Under(c)) && VisibleTree(v).FirstOrDefault(Takes) is View part)
                    (x, y) = Centre(part);
                var events = new List<(MotionEventActions, float, float)> { (MotionEventActions.Down, x, y) };
                for (int i = 1; i <= 4; i++) events.Add((MotionEventActions.Move, x + dx * i / 4, y + dy * i / 4));
                events.Add((MotionEventActions.Up, x + dx, y + dy));
                Gesture(v, events);
            });
            Settle();
        }

        /// <summary>Focus the field (a tap), replace its text by typing each character through the input filters, then press Done (editor action, then Enter).</summary>
        public void Type(string idOrText, string text)
        {
            Run(() =>
            {
                var v = FieldFor(idOrText);
                if (!v.Enabled) throw new InvalidOperationException("The field \"" + idOrText + "\" is disabled.");
                var (x, y) = Centre(v);
                Gesture(v, new[] { (MotionEventActions.Down, x, y), (MotionEventActions.Up, x, y) });
                if (!v.IsFocused) v.RequestFocus();
                KeyboardShown = true;
                v.Replace(string.Empty);
                foreach (char c in text ?? "") v.Type(c);
                v.OnEditorAction(ImeAction.Done);
                var w = v.AttachedWindow ?? WindowsTopFirst().FirstOrDefault();
                if (w == null) return;
                foreach (var action in new[] { KeyEventActions.Down, KeyEventActions.Up })
                {
                    var e = new KeyEvent(action, Keycode.Enter);
                    if (!w.Decor.DispatchKeyEventPreIme(e)) w.Decor.DispatchKeyEvent(e);
                }
            });
            Settle();
        }

        /// <summary>A label stands for the control next to it: when the view found for the key is not what the command
        /// needs (a text field, a spinner, or for a tap anything that would react), the first such view after it in the
        /// same row is used; text fields are also found by their tag or hint.</summary>
        View ControlFor(string key, Func<View, bool> wanted)
        {
            TraverseNow();
            var found = Find(key);
            if (found == null || !wanted(found))
            {
                var top = WindowsTopFirst().FirstOrDefault();
                var tagged = top == null ? null : VisibleTree(top.Decor).FirstOrDefault(v => wanted(v) && v is EditText e && (e.Tag?.ToString() == key || e.Hint == key));
                if (tagged != null) found = tagged;
                else if (found?.Parent is ViewGroup row)
                {
                    var siblings = Enumerable.Range(0, row.ChildCount).Select(row.GetChildAt).ToList();
                    found = siblings.Skip(siblings.IndexOf(found) + 1).SelectMany(VisibleTree).FirstOrDefault(wanted) ?? found;
                }
            }
            return found != null ? FindForInput(found) : FindForInput(key);
        }

        EditText FieldFor(string key) =>
            ControlFor(key, v => v is EditText) as EditText ?? throw new InvalidOperationException("\"" + key + "\" is not a text field.");

        /// <summary>The back key (returns from another app's activity started by the app): views before the IME, then the IME (hides the keyboard), then the focused view, then the dialog (cancel) or the activity (OnBackPressed).</summary>
        public void Back()
        {
            if (Run(() => inFront != null)) { Resume(); return; }
            Run(() =>
            {
                if (stopped) throw new InvalidOperationException("The app is in the background (use resume).");
                var w = WindowsTopFirst().FirstOrDefault() ?? throw new InvalidOperationException("No window is showing.");
                bool Deliver(KeyEvent e)
                {
                    if (w.Decor.DispatchKeyEventPreIme(e)) return true;
                    if (KeyboardShown) { KeyboardShown = false; return true; }
                    return w.Decor.DispatchKeyEvent(e);
                }
                bool down = Deliver(new KeyEvent(KeyEventActions.Down, Keycode.Back));
                bool upHandled = Deliver(new KeyEvent(KeyEventActions.Up, Keycode.Back));
                if (down || upHandled) return;
                var dialog = dialogs.LastOrDefault(d => d.Window == w);
                if (dialog != null) dialog.OnBackPressed();
                else Activity?.OnBackPressed();
            });
            Settle();
        }

        static (float x, float y) Centre(View v)
        {
            var loc = new int[2];
            v.GetLocationInWindow(loc);
            return (loc[0] + v.Width / 2f, loc[1] + v.Height / 2f);
        }

        static (int x, int y) Origin(View v)
        {
            var loc = new int[2];
            v.GetLocationInWindow(loc);
            return (loc[0], loc[1]);
        }

        /// <summary>Window-coordinate events, dispatched as Android does: the Down goes from the window's root to the
        /// topmost child under the finger (each group may intercept first), and the view that takes it gets the rest of
        /// the gesture, unless a group above it intercepts a later event (the view then gets Cancel).</summary>
        /// <summary>Scrolls each ScrollView around the view so that its centre is on screen, as a user would before touching it.</summary>
        static void BringIntoView(View target)
        {
            for (View v = target.Parent as View; v != null; v = v.Parent as View)
            {
                if (!(v is ScrollView sv)) continue;
                int centre = Origin(target).y + target.Height / 2 - Origin(sv).y;
                if (centre < 0 || centre >= sv.Height) sv.ScrollTo(0, sv.ScrollY + centre - sv.Height / 2);
            }
        }

        /// <summary>
        /// The host walks the groups itself, calling OnInterceptTouchEvent and then
        /// DispatchTouchEvent on the view it picks. On Android, each event enters the root view's
        /// DispatchTouchEvent, and ViewGroup does this walk internally. Any override of a group's
        /// DispatchTouchEvent therefore sees only the events that the host hands it directly.
        /// </summary>
        void Gesture(View target, IEnumerable<(MotionEventActions action, float x, float y)> events)
        {
            var root = target.RootView;
            long downTime = System.Environment.TickCount64;
            var descent = new List<ViewGroup>();
            View handler = null;

            MotionEvent At(View v, MotionEventActions action, float x, float y)
            {
                var (ox, oy) = Origin(v);
                var e = MotionEvent.Obtain(downTime, System.Environment.TickCount64, action, x - ox, y - oy, MetaKeyStates.None);
                e.RawX = x; e.RawY = y;
                return e;
            }

            View Down(View v, float x, float y)
            {
                if (v is ViewGroup g)
                {
                    descent.Add(g);
                    if (g.OnInterceptTouchEvent(At(g, MotionEventActions.Down, x, y)))
                        return g.DispatchTouchEvent(At(g, MotionEventActions.Down, x, y)) ? g : null;
                    int mark = descent.Count;
                    for (int i = g.ChildCount - 1; i >= 0; i--)
                    {
                        var c = g.GetChildAt(i);
                        var (cx, cy) = Origin(c);
                        if (c.Visibility != ViewStates.Visible || x < cx || y < cy || x >= cx + c.Width || y >= cy + c.Height) continue;
                        var taken = Down(c, x, y);
                        if (taken != null) return taken;
                        descent.RemoveRange(mark, descent.Count - mark);
                    }
                }
                return v.DispatchTouchEvent(At(v, MotionEventActions.Down, x, y)) ? v : null;
            }

            foreach (var (action, x, y) in events)
            {
                if (action == MotionEventActions.Down)
                {
                    descent.Clear();
                    handler = Down(root, x, y);
                    continue;
                }
                bool intercepted = false;
                foreach (var g in descent)
                {
                    if (g == handler) break;
                    if (!g.OnInterceptTouchEvent(At(g, action, x, y))) continue;
                    handler?.DispatchTouchEvent(At(handler, MotionEventActions.Cancel, x, y));
                    handler = g;
                    descent.RemoveRange(descent.IndexOf(g), descent.Count - descent.IndexOf(g));
                    intercepted = true;
                    break;
                }
                if (!intercepted) handler?.DispatchTouchEvent(At(handler, action, x, y));
            }
        }

        /// <summary>Would a tap at the view's centre reach something that reacts (a clickable view or a touch listener under the finger)?</summary>
        bool Reacts(View v)
        {
            var (x, y) = Centre(v);
            return VisibleTree(v.RootView).Any(c =>
            {
                if (!(c.Clickable || c.HasClickHandler || c.HasTouchHandler || c is AdapterView)) return false;
                var (ox, oy) = Origin(c);
                return x >= ox && y >= oy && x < ox + c.Width && y < oy + c.Height;
            });
        }
    }
}
