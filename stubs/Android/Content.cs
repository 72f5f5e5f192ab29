// Stand-in for Android (Mono.Android / Support library) used to run the app on this machine: Android.Content, OS, Net, Util and small services.
// State lives in the running AndroidHost.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Graphics.Drawables;
using Android.Host;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1, GrantWriteUriPermission = 0x2, NoHistory = 0x40000000, SingleTop = 0x20000000,
        NewTask = 0x10000000, MultipleTask = 0x08000000, ClearTop = 0x04000000, ClearTask = 0x00008000
    }

    [Flags]
    public enum FileCreationMode { Private = 0, WorldReadable = 1, WorldWriteable = 2, Append = 0x8000, MultiProcess = 4 }

    public abstract partial class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string LocationService = "location";
        public const string BluetoothService = "bluetooth";
        public const string LayoutInflaterService = "layout_inflater";

        protected Context() { }
        protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        /// <summary>The host that was running when this context was made (an app outliving its host cannot reach a newer one).</summary>
        internal readonly AndroidHost OwnerHost = AndroidHost.Current;
        internal AndroidHost Host => OwnerHost ?? AndroidHost.Require();

        public virtual Res.Resources Resources => Host.Resources;
        public virtual string PackageName => Host.Manifest.Package;
        public virtual Context ApplicationContext => Host.AppContext;
        public virtual PM.PackageManager PackageManager => Host.PackageManager;
        public virtual Res.AssetManager Assets => Host.Assets;
        public virtual Java.IO.File FilesDir => Host.Dir("files");

        /// <summary>
        /// The mode is ignored here. Android throws a SecurityException for WorldReadable or
        /// WorldWriteable when the app targets API 24 or later.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Host.GetPreferences(name);

        public virtual Stream OpenFileOutput(string name, FileCreationMode mode)
        {
            if (name.Contains('/')) throw new Java.Lang.IllegalArgumentException("File " + name + " contains a path separator");
            string path = Path.Combine(FilesDir.Path, name);
            // A world-readable or world-writeable mode is also accepted here, where Android 24 and
            // later throws a SecurityException.
            return new FileStream(path, mode.HasFlag(FileCreationMode.Append) ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }


        public virtual Java.Lang.Object GetSystemService(string name)
        {
            // Only three service names give an object here. BluetoothService and every other name
            // give null, where Android returns a BluetoothManager and many other services.
            switch (name)
            {
                case InputMethodService: return Host.InputMethodManager;
                case LocationService: return Host.LocationManager;
                case LayoutInflaterService: return Views.LayoutInflater.From(this);
                default: return null;
            }
        }

        public Drawable GetDrawable(int id) => Resources.GetDrawable(id);
        public string GetString(int resId) => Resources.GetString(resId);

        /// <summary>Outside an activity, Android demands NEW_TASK; the host records the intent.</summary>
        public virtual void StartActivity(Intent intent)
        {
            if (!intent.Flags.HasFlag(ActivityFlags.NewTask))
                throw new Util.AndroidRuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            Host.RecordIntent(intent);
        }
    }

    public partial class ContextWrapper : Context
    {
        Context baseContext;
        protected ContextWrapper() { }
        public ContextWrapper(Context @base) { baseContext = @base; }
        protected ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public Context BaseContext => baseContext ??= new ContextImpl();
        internal void AttachBaseContext(Context @base) { baseContext = @base; }
    }

    /// <summary>The plain context behind applications and activities.</summary>
    internal sealed class ContextImpl : Context { }

    public partial interface IDialogInterface : Android.Runtime.IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public partial class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public partial class DialogMultiChoiceClickEventArgs : EventArgs
    {
        public DialogMultiChoiceClickEventArgs(int which, bool isChecked) { Which = which; IsChecked = isChecked; }
        public int Which { get; }
        public bool IsChecked { get; }
    }

    public partial class Intent : Java.Lang.Object, OS.IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSend = "android.intent.action.SEND";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraStream = "android.intent.extra.STREAM";

        readonly List<string> categories = new List<string>();

        public Intent() { }
        public Intent(string action) { Action = action; }

        public string Action { get; set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; set; }
        public OS.Bundle Extras { get; } = new OS.Bundle();
        public ICollection<string> Categories => categories;

        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { categories.Add(category); return this; }

        public Intent PutExtra(string name, string value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, OS.IParcelable value) { Extras.Put(name, value); return this; }

        public string GetStringExtra(string name) => Extras.GetString(name);
        public string[] GetStringArrayExtra(string name) => Extras.GetStringArray(name);
        public int GetIntExtra(string name, int defaultValue) => Extras.GetInt(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.GetBoolean(name, defaultValue);
        public Java.Lang.Object GetParcelableExtra(string name) => Extras.GetParcelable(name);

        public override string ToString()
        {
            var parts = new List<string> { Action ?? "(no action)" };
            if (Type != null) parts.Add("type=" + Type);
            if (Flags != 0) parts.Add("flags=" + Flags);
            foreach (var kv in Extras.Items) parts.Add(kv.Key + "=" + OS.Bundle.Show(kv.Value));
            return string.Join(" ", parts);
        }
    }

    public partial interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public partial interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
        void Apply();
    }

    /// <summary>Preferences kept in memory and written to dataDir/shared_prefs/NAME.xml on Commit/Apply.</summary>
    internal sealed class SharedPreferencesFile : Java.Lang.Object, ISharedPreferences
    {
        readonly string path;
        readonly Dictionary<string, object> map = new Dictionary<string, object>();
        readonly object gate = new object();

        public SharedPreferencesFile(string path)
        {
            this.path = path;
            if (!File.Exists(path)) return;
            foreach (var e in XDocument.Load(path).Root.Elements())
            {
                string key = (string)e.Attribute("name");
                string v = (string)e.Attribute("value");
                switch (e.Name.LocalName)
                {
                    case "string": map[key] = e.Value; break;
                    case "boolean": map[key] = v == "true"; break;
                    case "int": map[key] = int.Parse(v); break;
                    case "long": map[key] = long.Parse(v); break;
                    case "float": map[key] = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); break;
                }
            }
        }

        /// <summary>
        /// A value stored under another type gives the default here, where Android's
        /// SharedPreferences throws a ClassCastException.
        /// </summary>
        T Get<T>(string key, T def) { lock (gate) return map.TryGetValue(key, out var v) && v is T t ? t : def; }
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public string GetString(string key, string defValue) => Get(key, defValue);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        void Write(Dictionary<string, object> changes, HashSet<string> removed, bool clear)
        {
            lock (gate)
            {
                if (clear) map.Clear();
                foreach (var k in removed) map.Remove(k);
                foreach (var kv in changes) map[kv.Key] = kv.Value;
                var root = new XElement("map");
                foreach (var kv in map)
                {
                    switch (kv.Value)
                    {
                        case string s: root.Add(new XElement("string", new XAttribute("name", kv.Key), s)); break;
                        case bool b: root.Add(new XElement("boolean", new XAttribute("name", kv.Key), new XAttribute("value", b ? "true" : "false"))); break;
                        case int i: root.Add(new XElement("int", new XAttribute("name", kv.Key), new XAttribute("value", i))); break;
                        case long l: root.Add(new XElement("long", new XAttribute("name", kv.Key), new XAttribute("value", l))); break;
                        case float f: root.Add(new XElement("float", new XAttribute("name", kv.Key), new XAttribute("value", f.ToString(System.Globalization.CultureInfo.InvariantCulture)))); break;
                    }
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                new XDocument(root).Save(path);
            }
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferencesFile prefs;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            readonly HashSet<string> removed = new HashSet<string>();
            bool clear;
            public Editor(SharedPreferencesFile prefs) { this.prefs = prefs; }
            ISharedPreferencesEditor Put(string key, object value) { lock (changes) changes[key] = value; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value)
            {
                if (value == null) { lock (changes) removed.Add(key); return this; }
                return Put(key, value);
            }
            public ISharedPreferencesEditor Remove(string key) { lock (changes) removed.Add(key); return this; }
            public bool Commit()
            {
                // Removals are applied before puts, so a key that is both put and removed in one
                // edit keeps the put value whatever the call order. Android keeps whichever of the
                // two calls came last.
                lock (changes) { prefs.Write(changes, removed, clear); changes.Clear(); removed.Clear(); clear = false; }
                return true;
            }
            /// <summary>
            /// Apply writes the file at once on the calling thread, where Android updates memory
            /// and writes the file in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Mcc = 0x1, Mnc = 0x2, Locale = 0x4, Touchscreen = 0x8, Keyboard = 0x10, KeyboardHidden = 0x20, Navigation = 0x40,
        Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800, FontScale = 0x40000000
    }

    public enum ScreenOrientation
    {
        Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5,
        SensorLandscape = 6, SensorPortrait = 7, ReverseLandscape = 8, ReversePortrait = 9, FullSensor = 10
    }

    [Flags]
    public enum PackageInfoFlags { Activities = 1, MetaData = 128 }

    public partial class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }

    public partial class PackageManager : Java.Lang.Object
    {
        public partial class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }

        internal PackageManager() { }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var m = AndroidHost.Require().Manifest;
            // Only this app's own package is known here. Any other name throws
            // NameNotFoundException, even one Android would find installed, and the flags are
            // ignored.
            if (packageName != m.Package) throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = m.Package, VersionName = m.VersionName, VersionCode = m.VersionCode };
        }
    }
}

namespace Android.Content.Res
{
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

    [Flags]
    public enum ScreenLayout { SizeUndefined = 0, SizeSmall = 1, SizeNormal = 2, SizeLarge = 3, SizeXlarge = 4, SizeMask = 0x0f }

    public partial class Configuration : Java.Lang.Object
    {
        public Configuration() { }
        public Configuration(Configuration o)
        {
            // Only three fields are copied here, so ScreenHeightDp, SmallestScreenWidthDp and
            // DensityDpi stay 0, where Android's copy constructor copies every field.
            Orientation = o.Orientation; ScreenLayout = o.ScreenLayout; ScreenWidthDp = o.ScreenWidthDp;
        }
        public Orientation Orientation { get; set; }
        public ScreenLayout ScreenLayout { get; set; }
        public int ScreenWidthDp { get; set; }
        public int ScreenHeightDp { get; set; }
        public int SmallestScreenWidthDp { get; set; }
        public int DensityDpi { get; set; }
    }

    public partial class AssetManager : Java.Lang.Object
    {
        internal AssetManager() { }
        /// <summary>
        /// Assets are read from an Assets folder beside the running program, not from the app
        /// package. A missing file throws System.IO.FileNotFoundException instead of
        /// Java.IO.FileNotFoundException.
        /// </summary>
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }

    public partial class Resources : Java.Lang.Object
    {
        public partial class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }

        readonly AndroidHost host;
        internal Resources(AndroidHost host) { this.host = host; }

        public Util.DisplayMetrics DisplayMetrics => host.Metrics;
        public Configuration Configuration => host.Config;

        public Drawable GetDrawable(int id)
        {
            if (host.Table.Name("drawable", id) == null && host.Table.Name("mipmap", id) == null)
                throw new NotFoundException("Resource ID #0x" + id.ToString("x") + " is not a drawable");
            return new ResourceDrawable(id);
        }

        public string GetString(int id) =>
            host.Table.Name("string", id) is string name && host.Table.Strings.TryGetValue(name, out var s) ? s
            : throw new NotFoundException("String resource ID #0x" + id.ToString("x"));

        public string GetResourceEntryName(int resid) =>
            host.Table.AnyName(resid)?.name ?? throw new NotFoundException("Unable to find resource ID #0x" + resid.ToString("x"));


        /// <summary>0 when there is no such resource.</summary>
        public int GetIdentifier(string name, string defType, string defPackage) => host.Table.Get(defType, name) ?? 0;
    }
}

namespace Android.OS
{
    public partial interface IParcelable : Android.Runtime.IJavaObject { }
    public partial interface IBinder : Android.Runtime.IJavaObject { }

    internal sealed class Binder : Java.Lang.Object, IBinder { }

    public partial class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();

        public Bundle() { }
        internal IEnumerable<KeyValuePair<string, object>> Items => map;
        internal void Put(string key, object value) => map[key] = value;
        T Get<T>(string key, T def) => map.TryGetValue(key, out var v) && v is T t ? t : def;

        public bool ContainsKey(string key) => map.ContainsKey(key);

        public void PutString(string key, string value) => map[key] = value;
        public void PutInt(string key, int value) => map[key] = value;
        public void PutBoolean(string key, bool value) => map[key] = value;

        public string GetString(string key) => Get<string>(key, null);
        public string GetString(string key, string defaultValue) => map.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public int GetInt(string key) => Get(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public bool GetBoolean(string key) => Get(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
        public string[] GetStringArray(string key) => Get<string[]>(key, null);
        public Java.Lang.Object GetParcelable(string key) => Get<IParcelable>(key, null) as Java.Lang.Object;

        internal static string Show(object v) => v is string[] a ? "[" + string.Join(", ", a) + "]" : v?.ToString() ?? "null";
        public override string ToString() => "Bundle[{" + string.Join(", ", map.Select(kv => kv.Key + "=" + Show(kv.Value))) + "}]";
    }

    /// <summary>Posts onto the UI thread's queue (the only looper here).</summary>
    public partial class Handler : Java.Lang.Object
    {
        /// <summary>
        /// The host is fixed when the Handler is made, so a Handler made on any thread posts to the
        /// UI queue. Android binds a Handler to the calling thread's Looper and throws if that
        /// thread has none.
        /// </summary>
        readonly AndroidHost host = AndroidHost.Require();
        public Handler() { }
        public bool Post(Action action) { host.Post(action, 0); return true; }
        public bool PostDelayed(Action action, long delayMillis) { host.Post(action, delayMillis); return true; }
    }

    public partial class Environment : Java.Lang.Object
    {
        public static string DirectoryDownloads => "Download";
        public static string DirectoryDocuments => "Documents";
        public static Java.IO.File ExternalStorageDirectory => AndroidHost.Require().Dir("external");

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var f = new Java.IO.File(ExternalStorageDirectory, type);
            // The directory is created here, where Android only returns the path and leaves
            // creating it to the caller.
            Directory.CreateDirectory(f.Path);
            return f;
        }
    }

}

namespace Android.Net
{
    public partial class Uri : Java.Lang.Object, OS.IParcelable
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        /// <summary>The file behind a content:// or file:// uri (stand-in: kept for inspection).</summary>
        internal string FilePath { get; set; }
        public override string ToString() => text;
        public override bool Equals(object obj) => obj is Uri u && u.text == text;
        public override int GetHashCode() => text.GetHashCode();
    }
}

namespace Android.Support.V4.Content
{
    public partial class FileProvider : Android.Content.ContentProvider
    {
        /// <summary>content://AUTHORITY/files/NAME for a file under FilesDir; the authority must be a provider in the manifest.</summary>
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            var host = AndroidHost.Require();
            if (!host.Manifest.Authorities.Contains(authority))
                throw new Java.Lang.IllegalArgumentException("Couldn't find meta-data for provider with authority " + authority);
            // Only FilesDir is accepted as a root, and it is named files in the uri. Android's
            // FileProvider reads its roots and their names from the provider's paths XML.
            string root = System.IO.Path.GetFullPath(context.FilesDir.Path);
            string full = file.AbsolutePath;
            if (!full.StartsWith(root)) throw new Java.Lang.IllegalArgumentException("Failed to find configured root that contains " + full);
            var uri = Android.Net.Uri.Parse("content://" + authority + "/files/" + full.Substring(root.Length).TrimStart('/'));
            uri.FilePath = full;
            return uri;
        }
    }
}

namespace Android.Content
{
    public abstract partial class ContentProvider : Java.Lang.Object { }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public partial class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
        public float ScaledDensity { get; set; }
        public int DensityDpi { get; set; }
        public float Xdpi { get; set; }
        public float Ydpi { get; set; }
    }

    public partial class TypedValue : Java.Lang.Object
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Px: return value;
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In: return value * metrics.Xdpi;
                case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
                default: return 0;
            }
        }
    }

    public partial class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message) : base(message) { }
    }
}

namespace Android.Bluetooth
{
    public sealed partial class BluetoothAdapter : Java.Lang.Object
    {
        BluetoothAdapter() { }
        static readonly BluetoothAdapter adapter = new BluetoothAdapter();
        /// <summary>
        /// Here DefaultAdapter is never null, the name follows only the host's tablet setting and
        /// IsEnabled is always true. On Android the adapter is null without Bluetooth hardware, and
        /// both values come from the device.
        /// </summary>
        public static BluetoothAdapter DefaultAdapter => adapter;
        public string Name => AndroidHost.Current?.Tablet == true ? "Android Tablet" : "Android Phone";
        public bool IsEnabled => true;
    }
}

namespace Android.Preferences
{
    public partial class PreferenceManager : Java.Lang.Object
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context) =>
            context.GetSharedPreferences(context.PackageName + "_preferences", Android.Content.FileCreationMode.Private);
    }
}

namespace Android.Provider
{
    public partial class Settings : Java.Lang.Object
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
    }
}

namespace Android.Locations
{
    /// <summary>Location services: on or off as the host says (AndroidHost.LocationEnabled).</summary>
    public partial class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        internal LocationManager() { }
        /// <summary>
        /// The provider name is ignored, so gps and network are on or off together, where Android
        /// reports each provider separately.
        /// </summary>
        public bool IsProviderEnabled(string provider) => AndroidHost.Require().LocationEnabled;
    }
}

// Imported by the app but not used: the namespaces exist so the using lines compile.
namespace Android.Views.Animations { internal static class NamespaceAnchor { } }
namespace Android.Text.Method { internal static class NamespaceAnchor { } }
namespace Android.Database { internal static class NamespaceAnchor { } }
