// Part of the plain Android stand-in (Mono.Android): Android.Text (spannable text, text-change event args) and
// Android.Text.Style (the spans the app sets; kept with the text, nothing is drawn).
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Graphics;

namespace Android.Text
{
    [Flags]
    public enum SpanTypes
    {
        ExclusiveExclusive = 0x21
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public IEnumerable<char> Text { get; private set; }
        public int Start { get; private set; }
        public int BeforeCount { get; private set; }
        public int AfterCount { get; private set; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(Java.Lang.ICharSequence editable)
        {
            Editable = editable;
        }

        public Java.Lang.ICharSequence Editable { get; private set; }
    }

    /// <summary>Text with spans (what, start, end, flags) over ranges of it.</summary>
    public class SpannableStringBuilder : Java.Lang.Object, Java.Lang.ICharSequence
    {
        readonly System.Text.StringBuilder _text;
        readonly List<Tuple<Java.Lang.Object, int, int, SpanTypes>> _spans = new List<Tuple<Java.Lang.Object, int, int, SpanTypes>>();

        public SpannableStringBuilder(string text)
        {
            _text = new System.Text.StringBuilder(text ?? string.Empty);
        }

        internal IReadOnlyList<Tuple<Java.Lang.Object, int, int, SpanTypes>> Spans { get { return _spans; } }

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // A range outside the text throws System.IndexOutOfRangeException in this stub, where
            // Android's SpannableStringBuilder throws Java.Lang.IndexOutOfBoundsException.
            if (start < 0 || end > _text.Length || start > end)
                throw new IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") ends beyond length " + _text.Length);
            _spans.Add(Tuple.Create(what, start, end, flags));
        }

        public IEnumerator<char> GetEnumerator() { return _text.ToString().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public override string ToString() { return _text.ToString(); }
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
    }

    public class BackgroundColorSpan : CharacterStyle
    {
        public BackgroundColorSpan(Color color)
        {
            BackgroundColor = color.ToArgb();
        }

        public int BackgroundColor { get; private set; }
    }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color)
        {
            ForegroundColor = color.ToArgb();
        }

        public int ForegroundColor { get; private set; }
    }

    public class TextAppearanceSpan : CharacterStyle
    {
        /// <summary>
        /// The color and linkColor arguments are ignored in this stub, unlike Android's
        /// TextAppearanceSpan, which keeps them as its TextColor and LinkTextColor.
        /// </summary>
        public TextAppearanceSpan(string family, TypefaceStyle style, int size, ColorStateList color, ColorStateList linkColor)
        {
            Family = family;
            TextStyle = style;
            TextSize = size;
        }

        public string Family { get; private set; }
        public TypefaceStyle TextStyle { get; private set; }
        public int TextSize { get; private set; }
    }
}
