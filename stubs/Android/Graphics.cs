// Stand-in for Android (Mono.Android) used to run the app on this machine: Android.Graphics, drawables and shapes.
// Canvas paints no pixels: it records each call (in absolute coordinates) into Ops.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Graphics
{
    public partial struct Color : IEquatable<Color>
    {
        uint argb;

        public Color(int argb) { this.argb = unchecked((uint)argb); }
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a)
        {
            argb = ((uint)(a & 0xff) << 24) | ((uint)(r & 0xff) << 16) | ((uint)(g & 0xff) << 8) | (uint)(b & 0xff);
        }

        public byte A { get => (byte)(argb >> 24); set => argb = (argb & 0x00ffffff) | ((uint)value << 24); }
        public byte R { get => (byte)(argb >> 16); set => argb = (argb & 0xff00ffff) | ((uint)value << 16); }
        public byte G { get => (byte)(argb >> 8); set => argb = (argb & 0xffff00ff) | ((uint)value << 8); }
        public byte B { get => (byte)argb; set => argb = (argb & 0xffffff00) | value; }

        public int ToArgb() => unchecked((int)argb);

        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);

        public static Color ParseColor(string colorString)
        {
            // Here the leading # is optional and color names throw a FormatException. Android
            // reads hex only after a #, looks other strings up as color names, and throws
            // IllegalArgumentException for unknown ones.
            string s = colorString.TrimStart('#');
            uint v = uint.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (s.Length == 6) v |= 0xff000000;
            return new Color(unchecked((int)v));
        }

        public static Color Transparent => new Color(255, 255, 255, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Black => new Color(0, 0, 0);
        public static Color Gray => new Color(128, 128, 128);
        public static Color DarkGray => new Color(169, 169, 169);
        public static Color DimGray => new Color(105, 105, 105);
        public static Color Red => new Color(255, 0, 0);
        public static Color Green => new Color(0, 128, 0);
        public static Color Blue => new Color(0, 0, 255);
        public static Color Magenta => new Color(255, 0, 255);
        public static Color Aqua => new Color(0, 255, 255);

        public bool Equals(Color other) => argb == other.argb;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => (int)argb;
        public static bool operator ==(Color a, Color b) => a.argb == b.argb;
        public static bool operator !=(Color a, Color b) => a.argb != b.argb;
        public override string ToString() => "#" + argb.ToString("X8");
    }

    public partial class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;

        public Rect() { }
        public Rect(int left, int top, int right, int bottom) { Set(left, top, right, bottom); }
        public Rect(Rect r) { Set(r.Left, r.Top, r.Right, r.Bottom); }

        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
        public bool IsEmpty => Left >= Right || Top >= Bottom;
        public int CenterX() => (Left + Right) >> 1;
        public int CenterY() => (Top + Bottom) >> 1;
        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public void Set(Rect src) => Set(src.Left, src.Top, src.Right, src.Bottom);
        public void SetEmpty() => Set(0, 0, 0, 0);

        public bool Intersect(Rect r)
        {
            if (Left < r.Right && r.Left < Right && Top < r.Bottom && r.Top < Bottom)
            {
                Set(Math.Max(Left, r.Left), Math.Max(Top, r.Top), Math.Min(Right, r.Right), Math.Min(Bottom, r.Bottom));
                return true;
            }
            return false;
        }

        public override bool Equals(object obj) => obj is Rect r && r.Left == Left && r.Top == Top && r.Right == Right && r.Bottom == Bottom;
        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
        public override string ToString() => $"Rect({Left}, {Top} - {Right}, {Bottom})";
    }

    [Flags]
    public enum PaintFlags { AntiAlias = 1, FilterBitmap = 2, Dither = 4, UnderlineText = 8, StrikeThruText = 16, FakeBoldText = 32 }

    public partial class Paint : Java.Lang.Object
    {
        public sealed partial class Style : Java.Lang.Object
        {
            readonly string name;
            Style(string name) { this.name = name; }
            public static readonly Style Fill = new Style("FILL");
            public static readonly Style Stroke = new Style("STROKE");
            public static readonly Style FillAndStroke = new Style("FILL_AND_STROKE");
            public override string ToString() => name;
        }

        Style style = Style.Fill;

        public Paint() { }
        public Paint(Paint src)
        {
            Color = src.Color; StrokeWidth = src.StrokeWidth; style = src.style; Flags = src.Flags; TextSize = src.TextSize; Typeface = src.Typeface;
        }

        public Color Color { get; set; } = Color.Black;
        public float StrokeWidth { get; set; }
        public PaintFlags Flags { get; set; }
        public float TextSize { get; set; } = 12f;
        public Typeface Typeface { get; set; }

        public void SetStyle(Style value) { style = value; }
        public Typeface SetTypeface(Typeface typeface) { Typeface = typeface; return typeface; }

        /// <summary>Text width estimate: 0.55 em per character (no fonts here).</summary>
        public float Ascent() => -0.8f * TextSize;

        public float MeasureText(string text) => string.IsNullOrEmpty(text) ? 0f : text.Length * TextSize * 0.55f;
    }

    public partial class Bitmap : Java.Lang.Object
    {
        public sealed partial class Config : Java.Lang.Object
        {
            readonly string name;
            Config(string name) { this.name = name; }
            public static readonly Config Alpha8 = new Config("ALPHA_8");
            public static readonly Config Rgb565 = new Config("RGB_565");
            public static readonly Config Argb4444 = new Config("ARGB_4444");
            public static readonly Config Argb8888 = new Config("ARGB_8888");
            public override string ToString() => name;
        }

        Bitmap(int width, int height) { Width = width; Height = height; }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0) throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            return new Bitmap(width, height);
        }

        public int Width { get; }
        public int Height { get; }
        internal bool IsRecycled { get; private set; }
        protected override void Dispose(bool disposing) { IsRecycled = true; base.Dispose(disposing); }
        /// <summary>What was drawn into this bitmap (stand-in: no pixels).</summary>
        public IList<Canvas.Op> Ops { get; } = new List<Canvas.Op>();
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public partial class Typeface : Java.Lang.Object
    {
        Typeface(string family, TypefaceStyle style) { FamilyName = family; Style = style; }

        internal string FamilyName { get; }
        public TypefaceStyle Style { get; }

        public static readonly Typeface Default = new Typeface("sans-serif", TypefaceStyle.Normal);
        public static readonly Typeface DefaultBold = new Typeface("sans-serif", TypefaceStyle.Bold);

        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName ?? "sans-serif", style);
        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.FamilyName ?? "sans-serif", style);
        /// <summary>No font rendering here: the asset is not read, the face only keeps its name.</summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface(path, TypefaceStyle.Normal);
        public override string ToString() => FamilyName + (Style == TypefaceStyle.Normal ? "" : " " + Style);
    }

    public partial class PorterDuff : Java.Lang.Object
    {
        public sealed partial class Mode : Java.Lang.Object
        {
            readonly string name;
            Mode(string name) { this.name = name; }
            public static readonly Mode Clear = new Mode("CLEAR"), Src = new Mode("SRC"), Dst = new Mode("DST"),
                SrcOver = new Mode("SRC_OVER"), DstOver = new Mode("DST_OVER"), SrcIn = new Mode("SRC_IN"), DstIn = new Mode("DST_IN"),
                SrcOut = new Mode("SRC_OUT"), DstOut = new Mode("DST_OUT"), SrcAtop = new Mode("SRC_ATOP"), DstAtop = new Mode("DST_ATOP"),
                Xor = new Mode("XOR"), Darken = new Mode("DARKEN"), Lighten = new Mode("LIGHTEN"), Multiply = new Mode("MULTIPLY"),
                Screen = new Mode("SCREEN"), Add = new Mode("ADD"), Overlay = new Mode("OVERLAY");
            public override string ToString() => name;
        }
    }

    /// <summary>Records drawing calls instead of painting.</summary>
    public partial class Canvas : Java.Lang.Object
    {
        public readonly record struct Op(string Name, float Left, float Top, float Right, float Bottom, Color Color, string Text)
        {
            public override string ToString() =>
                $"{Name} {Left:0.#},{Top:0.#},{Right:0.#},{Bottom:0.#} {Color}" + (Text != null ? " \"" + Text + "\"" : "");
        }

        readonly List<Op> ops;
        readonly Stack<(float dx, float dy, Rect clip)> saved = new Stack<(float, float, Rect)>();
        float dx, dy;
        Rect clip; // absolute

        public Canvas() : this(new List<Op>(), 0, 0) { }
        public Canvas(Bitmap bitmap) : this((List<Op>)bitmap.Ops, bitmap.Width, bitmap.Height) { }

        internal Canvas(int width, int height) : this(new List<Op>(), width, height) { }

        Canvas(List<Op> ops, int width, int height)
        {
            this.ops = ops;
            Width = width; Height = height;
            clip = new Rect(0, 0, width, height);
        }

        public int Width { get; }
        public int Height { get; }

        /// <summary>Every recorded call, in absolute coordinates (stand-in inspection point).</summary>
        public IReadOnlyList<Op> Ops => ops;

        public Rect ClipBounds => new Rect(clip.Left - (int)dx, clip.Top - (int)dy, clip.Right - (int)dx, clip.Bottom - (int)dy);

        public int Save() { saved.Push((dx, dy, new Rect(clip))); return saved.Count; }
        /// <summary>
        /// Restoring with nothing saved does nothing here, where Android throws an
        /// IllegalStateException on the underflow.
        /// </summary>
        public void Restore() { if (saved.Count > 0) { (dx, dy, clip) = saved.Pop(); } }
        public void Translate(float x, float y) { dx += x; dy += y; }
        /// <summary>Recorded only: later coordinates are kept unrotated.</summary>
        public void Rotate(float degrees) => ops.Add(new Op("Rotate", dx, dy, dx, dy, Color.Transparent, degrees.ToString(CultureInfo.InvariantCulture)));

        public bool ClipRect(int left, int top, int right, int bottom)
        {
            var r = new Rect(left + (int)dx, top + (int)dy, right + (int)dx, bottom + (int)dy);
            if (!clip.Intersect(r)) clip.SetEmpty();
            return !clip.IsEmpty;
        }
        public bool ClipRect(Rect rect) => ClipRect(rect.Left, rect.Top, rect.Right, rect.Bottom);

        void Add(string name, float l, float t, float r, float b, Color c, string text = null) =>
            ops.Add(new Op(name, l + dx, t + dy, r + dx, b + dy, c, text));

        public void DrawColor(Color color) => Add("DrawColor", clip.Left - dx, clip.Top - dy, clip.Right - dx, clip.Bottom - dy, color);
        /// <summary>
        /// Only the paint's color is recorded. Style, stroke width and flags leave no trace, so
        /// filled and stroked rectangles look the same in Ops.
        /// </summary>
        public void DrawRect(Rect r, Paint paint) => Add("DrawRect", r.Left, r.Top, r.Right, r.Bottom, paint.Color);
        public void DrawRect(float left, float top, float right, float bottom, Paint paint) => Add("DrawRect", left, top, right, bottom, paint.Color);
        public void DrawText(string text, float x, float y, Paint paint) => Add("DrawText", x, y - paint.TextSize, x + paint.MeasureText(text), y, paint.Color, text);

        public void DrawArc(float left, float top, float right, float bottom, float startAngle, float sweepAngle, bool useCenter, Paint paint) =>
            Add("DrawArc", left, top, right, bottom, paint.Color, startAngle.ToString("0.#", CultureInfo.InvariantCulture) + "+" + sweepAngle.ToString("0.#", CultureInfo.InvariantCulture));

        /// <summary>
        /// src is ignored, so the whole bitmap is recorded as drawn into dst.
        /// </summary>
        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
            // A recycled bitmap throws ObjectDisposedException here, where Android throws a plain
            // RuntimeException with the same message.
            if (bitmap.IsRecycled) throw new ObjectDisposedException(nameof(Bitmap), "Canvas: trying to use a recycled bitmap");
            Add("DrawBitmap", dst.Left, dst.Top, dst.Right, dst.Bottom, paint?.Color ?? Color.Black, bitmap.Width + "x" + bitmap.Height);
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            if (bitmap.IsRecycled) throw new ObjectDisposedException(nameof(Bitmap), "Canvas: trying to use a recycled bitmap");
            Add("DrawBitmap", left, top, left + bitmap.Width, top + bitmap.Height, paint?.Color ?? Color.Black, bitmap.Width + "x" + bitmap.Height);
        }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public abstract partial class Shape : Java.Lang.Object { }
    public partial class RectShape : Shape { }
}

namespace Android.Graphics.Drawables
{
    public abstract partial class Drawable : Java.Lang.Object
    {
        /// <summary>The resource the drawable came from (0 if built in code).</summary>
        internal int ResourceId;

        public Rect Bounds { get; set; } = new Rect();
        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);

        /// <summary>
        /// Drawing does nothing by default here, whereas Android's Drawable.Draw is abstract.
        /// </summary>
        public virtual void Draw(Canvas canvas) { }
    }

    /// <summary>A drawable loaded from the app's resources (by id).</summary>
    internal sealed class ResourceDrawable : Drawable
    {
        public ResourceDrawable(int id) { ResourceId = id; }
        public override void Draw(Canvas canvas)
        {
            // The resource's image is never loaded. Each draw records a 1x1 placeholder bitmap
            // stretched over Bounds.
            canvas.DrawBitmap(DrawBitmapStub, new Rect(0, 0, 1, 1), Bounds, null);
        }
        static readonly Bitmap DrawBitmapStub = Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888);
    }

    public partial class ColorDrawable : Drawable
    {
        public ColorDrawable() { }
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
        public override void Draw(Canvas canvas) => canvas.DrawRect(Bounds, new Paint { Color = Color });
    }

    public partial class ShapeDrawable : Drawable
    {
        public ShapeDrawable() : this(new Shapes.RectShape()) { }
        public ShapeDrawable(Shapes.Shape shape) { Shape = shape; }
        public Shapes.Shape Shape { get; set; }
        public Paint Paint { get; } = new Paint();
        public override void Draw(Canvas canvas) => canvas.DrawRect(Bounds, Paint);
    }

    public partial class LayerDrawable : Drawable
    {
        readonly Drawable[] layers;
        readonly Rect[] insets;

        public LayerDrawable(Drawable[] layers)
        {
            this.layers = (Drawable[])layers.Clone();
            insets = new Rect[layers.Length];
            for (int i = 0; i < insets.Length; i++) insets[i] = new Rect();
        }

        public void SetLayerInset(int index, int l, int t, int r, int b) => insets[index].Set(l, t, r, b);

        public override void Draw(Canvas canvas)
        {
            for (int i = 0; i < layers.Length; i++)
            {
                var ins = insets[i];
                layers[i].SetBounds(Bounds.Left + ins.Left, Bounds.Top + ins.Top, Bounds.Right - ins.Right, Bounds.Bottom - ins.Bottom);
                layers[i].Draw(canvas);
            }
        }
    }
}
