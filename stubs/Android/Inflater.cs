// Stand-in for Android (Mono.Android) used to run the app on this machine: resource ids, attribute sets and the layout inflater.
// Ids come from the app's Resource class; layouts are read from Resources/layout/*.xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.Util
{
    public partial interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespace_, string name);
        bool GetAttributeBooleanValue(string namespace_, string attribute, bool defaultValue);
        int GetAttributeIntValue(string namespace_, string attribute, int defaultValue);
        float GetAttributeFloatValue(string namespace_, string attribute, float defaultValue);
        int GetAttributeResourceValue(string namespace_, string attribute, int defaultValue);
        string IdAttribute { get; }
    }
}

namespace Android.Views
{
    public partial class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
    }
}

namespace Android.Host
{
    /// <summary>Resource names and ids, read by reflection from the app's Resource class (nested Id, Layout, Menu, ...).</summary>
    internal sealed class ResourceTable
    {
        readonly Dictionary<string, Dictionary<string, int>> byName = new Dictionary<string, Dictionary<string, int>>();
        readonly Dictionary<string, Dictionary<int, string>> byId = new Dictionary<string, Dictionary<int, string>>();
        static readonly string[] Kinds = { "id", "layout", "menu", "drawable", "mipmap", "style", "string", "color", "dimen", "xml", "attr", "anim", "bool", "integer", "array" };
        int nextId = 0x7f7f0000;
        public readonly Dictionary<string, string> Strings = new Dictionary<string, string>();
        public readonly Dictionary<string, string> Colors = new Dictionary<string, string>();
        public readonly string ResourceDir;

        public ResourceTable(Assembly app, string resourceDir)
        {
            ResourceDir = resourceDir;
            Type[] types;
            try { types = app.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (var type in types.Where(t => t.Name == "Resource" && t.IsClass && !t.IsNested))
                foreach (var nested in type.GetNestedTypes())
                {
                    string kind = KindOf(nested.Name);
                    if (kind == null) continue;
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        Add(kind, f.Name.TrimStart('@'), (int)f.GetValue(null));
                }
            // Only the plain values folder is read, so qualified folders such as values-de or
            // values-night never take part, unlike Android, which picks among them by the device
            // configuration.
            string values = Path.Combine(resourceDir, "values");
            if (Directory.Exists(values))
                foreach (var file in Directory.GetFiles(values, "*.xml"))
                    foreach (var e in XDocument.Load(file).Root.Elements())
                    {
                        string name = (string)e.Attribute("name");
                        if (name == null) continue;
                        if (e.Name.LocalName == "string") { Strings[name] = e.Value; if (Get("string", name) == null) Add("string", name, nextId++); }
                        if (e.Name.LocalName == "color") { Colors[name] = e.Value.Trim(); if (Get("color", name) == null) Add("color", name, nextId++); }
                    }
        }

        static string KindOf(string nestedName)
        {
            switch (nestedName)
            {
                case "Dimension": return "dimen";
                case "Attribute": return "attr";
                case "Animation": return "anim";
                case "Boolean": return "bool";
                default:
                    string k = nestedName.ToLowerInvariant();
                    return Kinds.Contains(k) ? k : null;
            }
        }

        void Add(string kind, string name, int id)
        {
            if (!byName.TryGetValue(kind, out var n)) byName[kind] = n = new Dictionary<string, int>();
            if (!byId.TryGetValue(kind, out var i)) byId[kind] = i = new Dictionary<int, string>();
            n[name] = id;
            if (!i.ContainsKey(id)) i[id] = name;
        }

        public int? Get(string kind, string name) => byName.TryGetValue(kind ?? "", out var n) && n.TryGetValue(name, out var id) ? id : (int?)null;
        public string Name(string kind, int id) => byId.TryGetValue(kind, out var i) && i.TryGetValue(id, out var name) ? name : null;

        public (string kind, string name)? AnyName(int id)
        {
            foreach (var kind in Kinds) if (Name(kind, id) is string name) return (kind, name);
            return null;
        }

        /// <summary>The id for "@+id/name": the app's Resource.Id field, or a new id if the app has none.</summary>
        public int IdFor(string name)
        {
            // An id name the app's Resource.Id lacks gets a new number here at run time from the
            // counter, whereas Android assigns every @+id at build time.
            if (Get("id", name) is int id) return id;
            while (AnyName(nextId) != null) nextId++;
            Add("id", name, nextId);
            return nextId++;
        }
    }

    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        public const string AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly List<(string ns, string name, string value)> items;
        public readonly int Line;

        public XmlAttributeSet(XElement e)
        {
            items = e.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => (a.Name.NamespaceName, a.Name.LocalName, a.Value)).ToList();
            Line = ((IXmlLineInfo)e).LineNumber;
        }

        public int AttributeCount => items.Count;
        public string GetAttributeName(int index) => items[index].name;
        public string GetAttributeValue(int index) => items[index].value;
        public string GetAttributeValue(string namespace_, string name) =>
            items.Where(i => i.name == name && (string.IsNullOrEmpty(namespace_) || i.ns == namespace_)).Select(i => i.value).FirstOrDefault();
        public bool GetAttributeBooleanValue(string namespace_, string attribute, bool defaultValue) =>
            GetAttributeValue(namespace_, attribute) is string s ? s == "true" : defaultValue;
        public int GetAttributeIntValue(string namespace_, string attribute, int defaultValue) =>
            int.TryParse(GetAttributeValue(namespace_, attribute), out int v) ? v : defaultValue;
        public float GetAttributeFloatValue(string namespace_, string attribute, float defaultValue) =>
            float.TryParse(GetAttributeValue(namespace_, attribute), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
        public int GetAttributeResourceValue(string namespace_, string attribute, int defaultValue) =>
            GetAttributeValue(namespace_, attribute) is string s && s.StartsWith("@") ? LayoutAttributes.Reference(s) ?? defaultValue : defaultValue;
        public string IdAttribute => GetAttributeValue(AndroidNs, "id");
        internal string A(string name) => GetAttributeValue(AndroidNs, name);
    }

    /// <summary>Reads the android: attributes that the views and layout params here support.</summary>
    internal static class LayoutAttributes
    {
        static ResourceTable Table => AndroidHost.Require().Table;

        public static int? Reference(string value)
        {
            if (value == null || !value.StartsWith("@")) return null;
            string v = value.TrimStart('@').Replace("+", "");
            // Of the framework's android: references only id/content and id/text1 resolve here and
            // any other gives null, whereas Android resolves every public framework resource.
            if (v.StartsWith("android:"))
            {
                switch (v.Substring(8))
                {
                    case "id/content": return Android.Resource.Id.Content;
                    case "id/text1": return Android.Resource.Id.Text1;
                    default: return null;
                }
            }
            int slash = v.IndexOf('/');
            if (slash < 0) return null;
            string kind = v.Substring(0, slash), name = v.Substring(slash + 1);
            return kind == "id" ? Table.IdFor(name) : Table.Get(kind, name);
        }

        public static string Text(string value)
        {
            // Only @string/ names from the values folder are looked up; any other reference, such
            // as @android:string/ok, comes back unchanged as literal text, unlike Android, which
            // resolves it.
            if (value != null && value.StartsWith("@string/"))
                return Table.Strings.TryGetValue(value.Substring(8), out var s) ? s : throw new InflateException("No string resource " + value);
            return value;
        }

        public static Color? ColorOf(string value)
        {
            if (value == null) return null;
            if (value.StartsWith("#")) return Color.ParseColor(value);
            if (value.StartsWith("@color/") && Table.Colors.TryGetValue(value.Substring(7), out var c)) return ColorOf(c);
            // Only these three framework colors are known here; other @android:color names, ?attr
            // theme colors and @color selector files give null, whereas Android resolves them all.
            switch (value)
            {
                case "@android:color/transparent": return Color.Transparent;
                case "@android:color/white": return Color.White;
                case "@android:color/black": return Color.Black;
                default: return null;
            }
        }

        public static int? Dimension(string value)
        {
            if (value == null) return null;
            switch (value)
            {
                case "match_parent": case "fill_parent": return ViewGroup.LayoutParams.MatchParent;
                case "wrap_content": return ViewGroup.LayoutParams.WrapContent;
            }
            var units = new (string suffix, ComplexUnitType unit)[] { ("dip", ComplexUnitType.Dip), ("dp", ComplexUnitType.Dip), ("sp", ComplexUnitType.Sp), ("px", ComplexUnitType.Px), ("mm", ComplexUnitType.Mm), ("in", ComplexUnitType.In), ("pt", ComplexUnitType.Pt) };
            foreach (var (suffix, unit) in units)
                if (value.EndsWith(suffix) && float.TryParse(value.Substring(0, value.Length - suffix.Length), NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                {
                    float px = TypedValue.ApplyDimension(unit, f, AndroidHost.Require().Metrics);
                    int res = (int)(px >= 0 ? px + 0.5f : px - 0.5f);
                    return res == 0 && f != 0 ? (f > 0 ? 1 : -1) : res;
                }
            return int.TryParse(value, out int i) ? i : (int?)null;
        }

        static float? Float(string value) =>
            float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : (float?)null;

        static GravityFlags Gravity(string value)
        {
            GravityFlags g = 0;
            foreach (var part in value.Split('|'))
                switch (part.Trim())
                {
                    case "left": g |= GravityFlags.Left; break;
                    case "right": g |= GravityFlags.Right; break;
                    case "top": g |= GravityFlags.Top; break;
                    case "bottom": g |= GravityFlags.Bottom; break;
                    case "center": g |= GravityFlags.Center; break;
                    case "center_vertical": g |= GravityFlags.CenterVertical; break;
                    case "center_horizontal": g |= GravityFlags.CenterHorizontal; break;
                    case "start": g |= GravityFlags.Start; break;
                    case "end": g |= GravityFlags.End; break;
                    case "fill": g |= GravityFlags.Fill; break;
                    case "fill_vertical": g |= GravityFlags.FillVertical; break;
                    case "fill_horizontal": g |= GravityFlags.FillHorizontal; break;
                }
            return g;
        }

        static InputTypes InputType(string value)
        {
            InputTypes t = 0;
            // Values not listed below, such as numberDecimal or textCapSentences, add no flags
            // here, although Android supports them.
            foreach (var part in value.Split('|'))
                switch (part.Trim())
                {
                    case "text": t |= InputTypes.ClassText; break;
                    case "number": t |= InputTypes.ClassNumber; break;
                    case "phone": t |= InputTypes.ClassPhone; break;
                    case "date": t |= InputTypes.ClassDatetime | InputTypes.DatetimeVariationDate; break;
                    case "textEmailAddress": t |= InputTypes.ClassText | InputTypes.TextVariationEmailAddress; break;
                    case "textWebEmailAddress": t |= InputTypes.ClassText | InputTypes.TextVariationWebEmailAddress; break;
                    case "textPassword": t |= InputTypes.ClassText | InputTypes.TextVariationPassword; break;
                    case "textVisiblePassword": t |= InputTypes.ClassText | InputTypes.TextVariationVisiblePassword; break;
                    case "textNoSuggestions": t |= InputTypes.ClassText | InputTypes.TextFlagNoSuggestions; break;
                    case "textCapCharacters": t |= InputTypes.ClassText | InputTypes.TextFlagCapCharacters; break;
                    case "textMultiLine": t |= InputTypes.ClassText | InputTypes.TextFlagMultiLine; break;
                }
            return t;
        }

        static ImeAction Ime(string value)
        {
            // Only the first |-separated part counts, so flags such as flagNoExtractUi are
            // dropped, unlike Android, which combines the action with its flags.
            switch (value.Split('|')[0].Trim())
            {
                case "actionDone": return ImeAction.Done;
                case "actionNext": return ImeAction.Next;
                case "actionGo": return ImeAction.Go;
                case "actionSend": return ImeAction.Send;
                case "actionSearch": return ImeAction.Search;
                case "actionNone": return ImeAction.None;
                default: return ImeAction.Unspecified;
            }
        }

        /// <summary>Called from View(Context, IAttributeSet): the framework's attributes, before the subclass constructor body runs.</summary>
        public static void Apply(View v, IAttributeSet attrs)
        {
            // The style attribute and theme defaults are not applied; only the android: attributes
            // named below are read, whereas Android resolves styles and themes as well.
            if (!(attrs is XmlAttributeSet a)) return;
            if (a.A("id") is string id && Reference(id) is int idValue) v.Id = idValue;
            if (a.A("tag") is string tag) v.Tag = Text(tag);
            switch (a.A("visibility")) { case "invisible": v.Visibility = ViewStates.Invisible; break; case "gone": v.Visibility = ViewStates.Gone; break; }
            if (a.A("enabled") is string en) v.Enabled = en == "true";
            if (a.A("clickable") is string cl) v.Clickable = cl == "true";
            if (a.A("focusable") is string fo) v.Focusable = fo == "true";
            if (a.A("focusableInTouchMode") is string ft) { v.FocusableInTouchMode = ft == "true"; if (ft == "true") v.Focusable = true; }
            int all = Dimension(a.A("padding")) ?? -1;
            int pl = Dimension(a.A("paddingLeft") ?? a.A("paddingStart")) ?? (all >= 0 ? all : v.PaddingLeft);
            int pt = Dimension(a.A("paddingTop")) ?? (all >= 0 ? all : v.PaddingTop);
            int pr = Dimension(a.A("paddingRight") ?? a.A("paddingEnd")) ?? (all >= 0 ? all : v.PaddingRight);
            int pb = Dimension(a.A("paddingBottom")) ?? (all >= 0 ? all : v.PaddingBottom);
            v.SetPadding(pl, pt, pr, pb);
            if (Dimension(a.A("minHeight")) is int mh) v.SetMinimumHeight(mh);
            if (Dimension(a.A("minWidth")) is int mw) v.SetMinimumWidth(mw);
            if (a.A("background") is string bg)
            {
                if (ColorOf(bg) is Color c) v.Background = new ColorDrawable(c);
                else if (Reference(bg) is int res) v.Background = new ResourceDrawable(res);
            }
            if (Float(a.A("alpha")) is float alpha) v.Alpha = alpha;
            if (Dimension(a.A("elevation")) is int elev) v.Elevation = elev;
            if (a.A("contentDescription") is string cd) v.ContentDescription = Text(cd);

            if (v is TextView t)
            {
                if (a.A("text") is string text) t.Text = Text(text);
                if (a.A("hint") is string hint) t.Hint = Text(hint);
                if (Dimension(a.A("textSize")) is int size) t.SetTextSize(ComplexUnitType.Px, size);
                if (ColorOf(a.A("textColor")) is Color tc) t.SetTextColor(tc);
                if (ColorOf(a.A("textColorHint")) is Color hc) t.SetHintTextColor(hc);
                if (a.A("singleLine") == "true") t.SetSingleLine(true);
                if (a.A("maxLines") is string ml && int.TryParse(ml, out int maxLines)) t.SetMaxLines(maxLines);
                if (a.A("lines") is string ls && int.TryParse(ls, out int lines)) t.SetLines(lines);
                if (a.A("gravity") is string g) t.Gravity = Gravity(g);
                if (a.A("inputType") is string it) t.InputType = InputType(it);
                if (a.A("imeOptions") is string io) t.ImeOptions = Ime(io);
                // Only bold is honoured here, so italic is ignored and bold|italic gives plain
                // bold, whereas Android applies both styles.
                if (a.A("textStyle") is string ts && ts.Contains("bold")) t.SetTypeface(Typeface.Default, TypefaceStyle.Bold);
            }
            if (v is CompoundButton cb && a.A("checked") is string ch) cb.Checked = ch == "true";
            if (v is ImageView iv)
            {
                if (a.A("src") is string src && Reference(src) is int srcId) iv.SetImageDrawable(new ResourceDrawable(srcId));
                if (a.A("adjustViewBounds") == "true") iv.SetAdjustViewBounds(true);
                if (a.A("cropToPadding") == "true") iv.CropToPadding = true;
            }
            if (v is LinearLayout ll)
            {
                if (a.A("orientation") == "vertical") ll.Orientation = Orientation.Vertical;
                if (a.A("orientation") == "horizontal") ll.Orientation = Orientation.Horizontal;
                if (Float(a.A("weightSum")) is float ws) ll.WeightSum = ws;
                if (a.A("gravity") is string g) ll.SetGravity(Gravity(g));
            }
        }

        /// <summary>layout_width/height/weight/margins for a child of parent.</summary>
        public static ViewGroup.LayoutParams Create(ViewGroup parent, IAttributeSet attrs)
        {
            var a = attrs as XmlAttributeSet;
            // A missing layout_width or layout_height falls back to wrap_content here, whereas
            // Android throws a RuntimeException that asks for the attribute.
            int w = Dimension(a?.A("layout_width")) ?? ViewGroup.LayoutParams.WrapContent;
            int h = Dimension(a?.A("layout_height")) ?? ViewGroup.LayoutParams.WrapContent;
            var lp = parent.NewLayoutParams(w, h);
            if (a == null) return lp;
            if (lp is ViewGroup.MarginLayoutParams m)
            {
                int all = Dimension(a.A("layout_margin")) ?? 0;
                m.SetMargins(Dimension(a.A("layout_marginLeft") ?? a.A("layout_marginStart")) ?? all, Dimension(a.A("layout_marginTop")) ?? all,
                             Dimension(a.A("layout_marginRight") ?? a.A("layout_marginEnd")) ?? all, Dimension(a.A("layout_marginBottom")) ?? all);
            }
            if (lp is LinearLayout.LayoutParams l)
            {
                if (Float(a.A("layout_weight")) is float weight) l.Weight = weight;
                if (a.A("layout_gravity") is string g) l.Gravity = Gravity(g);
            }
            if (lp is FrameLayout.LayoutParams f && a.A("layout_gravity") is string fg) f.Gravity = Gravity(fg);
            return lp;
        }
    }

    /// <summary>Builds views from Resources/layout/NAME.xml (NAME = the Resource.Layout field with that id).</summary>
    internal static class Inflater
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static View Inflate(Context context, int resource, ViewGroup root, bool attachToRoot)
        {
            var host = AndroidHost.Require();
            string name = host.Table.Name("layout", resource)
                ?? throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + " type #0x3 is not valid (no layout)");
            string path = host.LayoutPath(name)
                ?? throw new Android.Content.Res.Resources.NotFoundException("Layout file not found: Resources/layout/" + name + ".xml");
            var doc = XDocument.Load(path, LoadOptions.SetLineInfo);
            var el = doc.Root;
            string where = "layout/" + name + ".xml";
            if (el.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InflateException(where + ": <merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(context, el, root, where);
                return root;
            }
            var attrs = new XmlAttributeSet(el);
            var view = Create(context, el, attrs, where);
            ViewGroup.LayoutParams lp = null;
            if (root != null)
            {
                lp = root.GenerateLayoutParams(attrs);
                if (!attachToRoot) view.SetLayoutParamsQuietly(lp);
            }
            if (view is ViewGroup g) InflateChildren(context, el, g, where);
            if (root != null && attachToRoot) { root.AddView(view, lp); return root; }
            return view;
        }

        static void InflateChildren(Context context, XElement parentEl, ViewGroup parent, string where)
        {
            foreach (var el in parentEl.Elements())
            {
                string tag = el.Name.LocalName;
                // requestFocus elements are skipped here, whereas Android gives focus to the
                // enclosing view.
                if (tag == "requestFocus") continue;
                if (tag == "include")
                {
                    string layout = (string)el.Attribute("layout");
                    int id = LayoutAttributes.Reference(layout) ?? throw new InflateException(where + ": include without a valid layout: " + layout);
                    var host = AndroidHost.Require();
                    string name = host.Table.Name("layout", id);
                    string path = name == null ? null : host.LayoutPath(name);
                    if (path == null) throw new InflateException(where + ": included layout not found: " + layout);
                    var incRoot = XDocument.Load(path, LoadOptions.SetLineInfo).Root;
                    if (incRoot.Name.LocalName == "merge") { InflateChildren(context, incRoot, parent, "layout/" + name + ".xml"); continue; }
                    var incAttrs = new XmlAttributeSet(incRoot);
                    var includeAttrs = new XmlAttributeSet(el);
                    var incView = Create(context, incRoot, incAttrs, "layout/" + name + ".xml");
                    if (includeAttrs.A("id") is string incId && LayoutAttributes.Reference(incId) is int iv) incView.Id = iv;
                    // Of the include's visibility values only gone is applied; Android also
                    // honours visible and invisible there.
                    if (includeAttrs.A("visibility") == "gone") incView.Visibility = ViewStates.Gone;
                    var incLp = parent.GenerateLayoutParams(includeAttrs.A("layout_width") != null ? includeAttrs : incAttrs);
                    if (incView is ViewGroup ig) InflateChildren(context, incRoot, ig, "layout/" + name + ".xml");
                    parent.AddView(incView, incLp);
                    continue;
                }
                var attrs = new XmlAttributeSet(el);
                var view = Create(context, el, attrs, where);
                var lp = parent.GenerateLayoutParams(attrs);
                if (view is ViewGroup g) InflateChildren(context, el, g, where);
                parent.AddView(view, lp);
            }
        }

        static View Create(Context context, XElement el, XmlAttributeSet attrs, string where)
        {
            string tag = el.Name.LocalName;
            if (tag == "view") tag = (string)el.Attribute("class") ?? tag;
            // fragment elements always throw here, though Android inflates them through the
            // hosting activity.
            if (tag == "fragment") throw new InflateException(where + " line #" + attrs.Line + ": <fragment> is not supported by the stand-in");
            var type = Resolve(tag) ?? throw new InflateException(where + " line #" + attrs.Line + ": Error inflating class " + tag + " (no such class)");
            var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null)
                ?? throw new InflateException(where + " line #" + attrs.Line + ": Error inflating class " + tag + " (no constructor (Context, IAttributeSet))");
            try { return (View)ctor.Invoke(new object[] { context, attrs }); }
            catch (TargetInvocationException e) { throw new InflateException(where + " line #" + attrs.Line + ": Error inflating class " + tag + ": " + e.InnerException?.Message) { Source = e.InnerException?.ToString() }; }
        }

        static Type Resolve(string tag)
        {
            lock (types)
            {
                if (types.TryGetValue(tag, out var t)) return t;
                var own = typeof(View).Assembly;
                var app = AndroidHost.Require().AppAssembly;
                if (!tag.Contains('.'))
                    t = own.GetType("Android.Widget." + tag) ?? own.GetType("Android.Views." + tag);
                else
                {
                    t = app.GetType(tag) ?? own.GetType(tag);
                    if (t == null)
                        t = SafeTypes(app).Concat(SafeTypes(own)).FirstOrDefault(x => string.Equals(x.FullName, tag, StringComparison.OrdinalIgnoreCase));
                }
                if (t != null && !typeof(View).IsAssignableFrom(t)) t = null;
                types[tag] = t;
                return t;
            }
        }

        static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); }
        }
    }
}
