// Stand-in for Android (Mono.Android) used to run the app on this machine: Android.Text (input filters, input types) and android.R.
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Lang;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4, TextVariationEmailAddress = 0x20,
        TextVariationPassword = 0x80, TextVariationVisiblePassword = 0x90, TextVariationWebEmailAddress = 0xd0,
        TextFlagCapCharacters = 0x1000, TextFlagCapWords = 0x2000, TextFlagMultiLine = 0x20000, TextFlagNoSuggestions = 0x80000,
        NumberFlagDecimal = 0x2000, DatetimeVariationDate = 0x10
    }

    public partial interface ISpanned : ICharSequence { }

    public partial interface IInputFilter : IJavaObject
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public partial class SpannedString : Java.Lang.Object, ISpanned
    {
        readonly string value;
        public SpannedString(string source) { value = source ?? string.Empty; }
        public char CharAt(int index) => value[index];
        public int Length() => value.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new SpannedString(value.Substring(start, end - start));
        public override string ToString() => value;
        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => value.GetEnumerator();
    }

    /// <summary>Keeps the text at most Max characters long.</summary>
    public partial class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }
        public int Max { get; }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            int keep = Max - (dest.Length() - (dend - dstart));
            if (keep <= 0) return new Java.Lang.String("");
            if (keep >= end - start) return null;
            // Unlike Android's LengthFilter, this stub does not step back one character when the
            // cut would split a surrogate pair, so a lone high surrogate can be kept.
            return source.SubSequenceFormatted(start, start + keep);
        }
    }

    public partial class TextPaint : Android.Graphics.Paint { }
}

namespace Android
{
    /// <summary>The framework's own resources (android.R).</summary>
    public sealed partial class Resource
    {
        public sealed partial class Id
        {
            public const int Content = 16908290, Text1 = 16908308, Button1 = 16908313, Button2 = 16908314, Button3 = 16908315, Message = 16908299, Title = 16908310;
        }
        public sealed partial class Layout
        {
            public const int SimpleListItem1 = 17367043, SimpleSpinnerItem = 17367048, SimpleSpinnerDropDownItem = 17367049, SimpleListItemMultipleChoice = 17367059;
        }
        public sealed partial class Style
        {
            public const int ThemeMaterialDialog = 16974373, ThemeMaterialLightDialog = 16974393;
        }
        internal static bool IsFramework(int id) => id >= 0x01000000 && id < 0x02000000;
    }
}
