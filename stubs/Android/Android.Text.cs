// Stand-in for Mono.Android: Android.Text (spannable strings, HTML, text change events), Android.Text.Method and
// Android.Text.Style, as far as the app calls them. Spans are kept with their ranges and move with edits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Runtime;
using Android.Text.Style;
using Java.Lang;

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		Null = 0,
		ClassText = 1,
		ClassNumber = 2,
		ClassPhone = 3,
		ClassDatetime = 4,
		TextVariationUri = 16,
		TextVariationEmailAddress = 32,
		TextVariationPassword = 128,
		TextVariationVisiblePassword = 144,
		NumberVariationPassword = 16,
		TextFlagMultiLine = 131072
	}

	public enum SpanTypes
	{
		InclusiveExclusive = 17,
		InclusiveInclusive = 18,
		ExclusiveExclusive = 33,
		ExclusiveInclusive = 34
	}

	public interface ISpanned : ICharSequence
	{
		int GetSpanStart(Java.Lang.Object tag);

		int GetSpanEnd(Java.Lang.Object tag);

	}

	public interface ISpannable : ISpanned
	{
		void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);

		void RemoveSpan(Java.Lang.Object what);
	}

	public interface IEditable : ISpannable
	{
	}

	/// <summary>The spans of a text: each object with its range and flags.</summary>
	internal sealed class SpanList
	{
		private readonly List<Span> spans = new List<Span>();

		internal sealed class Span
		{
			internal Java.Lang.Object What;
			internal int Start;
			internal int End;
			internal SpanTypes Flags;
		}

		internal IEnumerable<Span> All
		{
			get { return spans; }
		}

		internal void Set(Java.Lang.Object what, int start, int end, SpanTypes flags, int length)
		{
			if (start < 0 || end < start || end > length)
			{
				// This stub throws .NET's IndexOutOfRangeException with the "ends beyond length"
				// message for every bad range; Android throws IndexOutOfBoundsException, and uses
				// a different message when end comes before start.
				throw new IndexOutOfRangeException(string.Format("setSpan ({0} ... {1}) ends beyond length {2}", start, end, length));
			}

			var span = spans.FirstOrDefault(s => s.What == what);
			if (span == null)
			{
				span = new Span { What = what };
				spans.Add(span);
			}

			span.Start = start;
			span.End = end;
			span.Flags = flags;
		}

		internal void Remove(Java.Lang.Object what)
		{
			spans.RemoveAll(s => s.What == what);
		}

		internal Span Find(Java.Lang.Object what)
		{
			return spans.FirstOrDefault(s => s.What == what);
		}

		internal void CopyFrom(ICharSequence source, int start, int end, int offset)
		{
			var other = SpansOf(source);
			if (other == null)
			{
				return;
			}

			foreach (var span in other.spans)
			{
				if (span.End < start || span.Start > end)
				{
					continue;
				}

				var s = System.Math.Max(span.Start, start) - start + offset;
				var e = System.Math.Min(span.End, end) - start + offset;
				if (s == e && span.Start != span.End && span.Flags == SpanTypes.ExclusiveExclusive)
				{
					continue;
				}

				spans.Add(new Span { What = span.What, Start = s, End = e, Flags = span.Flags });
			}
		}

		/// <summary>Moves the spans for a replacement of [start, end) by after characters.</summary>
		internal void Replace(int start, int end, int after)
		{
			foreach (var span in spans.ToList())
			{
				var hadText = span.End > span.Start;
				span.Start = Move(span.Start, start, end, after, span.Flags, true);
				span.End = Move(span.End, start, end, after, span.Flags, false);
				if (span.End < span.Start)
				{
					span.End = span.Start;
				}

				if (hadText && span.Start == span.End && span.Flags == SpanTypes.ExclusiveExclusive)
				{
					spans.Remove(span);
				}
			}
		}

		private static int Move(int index, int start, int end, int after, SpanTypes flags, bool isStart)
		{
			var delta = after - (end - start);
			if (index < start)
			{
				return index;
			}

			if (end == start)
			{
				if (index > start)
				{
					return index + delta;
				}

				// Insertion at the point: inclusive points take in the inserted text.
				var inclusive = isStart
					? flags == SpanTypes.InclusiveExclusive || flags == SpanTypes.InclusiveInclusive
					: flags == SpanTypes.ExclusiveInclusive || flags == SpanTypes.InclusiveInclusive;
				return isStart ? (inclusive ? index : index + delta) : (inclusive ? index + delta : index);
			}

			if (index >= end)
			{
				return index + delta;
			}

			if (index == start)
			{
				return start;
			}

			return isStart ? start : start + after;
		}

		internal static SpanList SpansOf(ICharSequence text)
		{
			var spanned = text as SpannableStringInternal;
			if (spanned != null)
			{
				return spanned.Spans;
			}

			var builder = text as SpannableStringBuilder;
			return builder != null ? builder.Spans : null;
		}

	}

	/// <summary>The common base of SpannableString and SpannedString.</summary>
	public abstract class SpannableStringInternal : Java.Lang.Object, ICharSequence
	{
		private readonly string text;

		protected SpannableStringInternal(ICharSequence source, int start, int end)
		{
			var full = source == null ? string.Empty : source.ToString();
			text = full.Substring(start, end - start);
			Spans = new SpanList();
			Spans.CopyFrom(source, start, end, 0);
		}

		internal SpanList Spans { get; private set; }

		public char CharAt(int index)
		{
			return text[index];
		}

		public int Length()
		{
			return text.Length;
		}

		public ICharSequence SubSequenceFormatted(int start, int end)
		{
			CharSequences.CheckRange(start, end, text.Length);
			return new SpannableString(this, start, end);
		}

		public string SubSequence(int start, int end)
		{
			CharSequences.CheckRange(start, end, text.Length);
			return text.Substring(start, end - start);
		}

		public int GetSpanStart(Java.Lang.Object tag)
		{
			var span = Spans.Find(tag);
			return span == null ? -1 : span.Start;
		}

		public int GetSpanEnd(Java.Lang.Object tag)
		{
			var span = Spans.Find(tag);
			return span == null ? -1 : span.End;
		}

		public IEnumerator<char> GetEnumerator()
		{
			return text.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			return text;
		}
	}

	public class SpannableString : SpannableStringInternal, ISpannable
	{
		public SpannableString(ICharSequence source)
			: base(source, 0, source == null ? 0 : source.Length())
		{
		}

		public SpannableString(string source)
			: base(new Java.Lang.String(source), 0, (source ?? string.Empty).Length)
		{
		}

		internal SpannableString(ICharSequence source, int start, int end)
			: base(source, start, end)
		{
		}

		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			Spans.Set(what, start, end, flags, Length());
		}

		public void RemoveSpan(Java.Lang.Object what)
		{
			Spans.Remove(what);
		}
	}

	public sealed class SpannedString : SpannableStringInternal, ISpanned
	{
		public SpannedString(ICharSequence source)
			: base(source, 0, source == null ? 0 : source.Length())
		{
		}
	}

	public class SpannableStringBuilder : Java.Lang.Object, IEditable
	{
		private readonly StringBuilder text = new StringBuilder();

		public SpannableStringBuilder()
		{
			Spans = new SpanList();
		}

		public SpannableStringBuilder(ICharSequence text)
			: this()
		{
			if (text != null)
			{
				this.text.Append(text.ToString());
				Spans.CopyFrom(text, 0, text.Length(), 0);
			}
		}

		internal SpanList Spans { get; private set; }

		/// <summary>The text view that shows this buffer and hears of its changes.</summary>
		internal Android.Widget.TextView Watcher { get; set; }

		public char CharAt(int index)
		{
			return text[index];
		}

		public int Length()
		{
			return text.Length;
		}

		public ICharSequence SubSequenceFormatted(int start, int end)
		{
			CharSequences.CheckRange(start, end, text.Length);
			return new SpannableStringBuilder(new SpannableString(this, start, end));
		}

		public SpannableStringBuilder Append(ICharSequence text)
		{
			return ReplaceWith(this.text.Length, this.text.Length, text);
		}

		public SpannableStringBuilder Append(string text)
		{
			return ReplaceWith(this.text.Length, this.text.Length, new Java.Lang.String(text));
		}

		public SpannableStringBuilder Insert(int where, ICharSequence tb)
		{
			return ReplaceWith(where, where, tb);
		}

		public SpannableStringBuilder Replace(int start, int end, string tb)
		{
			return ReplaceWith(start, end, new Java.Lang.String(tb));
		}

		internal SpannableStringBuilder Delete(int start, int end)
		{
			return ReplaceWith(start, end, new Java.Lang.String(string.Empty));
		}

		private SpannableStringBuilder ReplaceWith(int start, int end, ICharSequence tb)
		{
			CharSequences.CheckRange(start, end, text.Length);
			var value = tb == null ? string.Empty : tb.ToString();
			// In this stub only the single TextView in Watcher hears of edits; Android notifies
			// every TextWatcher span attached to the buffer.
			var watcher = Watcher;
			if (watcher != null)
			{
				watcher.OnEditableChanging(this, start, end - start, value.Length);
			}

			text.Remove(start, end - start);
			text.Insert(start, value);
			Spans.Replace(start, end, value.Length);
			if (tb != null)
			{
				Spans.CopyFrom(tb, 0, value.Length, start);
			}

			if (watcher != null)
			{
				watcher.OnEditableChanged(this, start, end - start, value.Length);
			}

			return this;
		}

		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			Spans.Set(what, start, end, flags, text.Length);
		}

		public void RemoveSpan(Java.Lang.Object what)
		{
			Spans.Remove(what);
		}

		public int GetSpanStart(Java.Lang.Object tag)
		{
			var span = Spans.Find(tag);
			return span == null ? -1 : span.Start;
		}

		public int GetSpanEnd(Java.Lang.Object tag)
		{
			var span = Spans.Find(tag);
			return span == null ? -1 : span.End;
		}

		public IEnumerator<char> GetEnumerator()
		{
			return text.ToString().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			return text.ToString();
		}
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(ICharSequence text, int start, int before, int after)
		{
			Text = text;
			Start = start;
			BeforeCount = before;
			AfterCount = after;
		}

		public IEnumerable<char> Text { get; private set; }

		public int Start { get; private set; }

		public int BeforeCount { get; private set; }

		public int AfterCount { get; private set; }
	}

	public class TextPaint : Paint
	{
		public TextPaint(Paint p)
			: base(p)
		{
		}
	}

	public class Html : Java.Lang.Object
	{
		/// <summary>Turns HTML into styled text: line breaks and paragraphs become new lines, links become URL spans.</summary>
		public static ISpanned FromHtml(string source)
		{
			var builder = new SpannableStringBuilder();
			if (string.IsNullOrEmpty(source))
			{
				return new SpannedString(builder);
			}

			var tokens = Regex.Split(source, "(<[^>]*>)");
			string href = null;
			var linkStart = 0;
			foreach (var token in tokens)
			{
				if (token.StartsWith("<", StringComparison.Ordinal) && token.EndsWith(">", StringComparison.Ordinal))
				{
					var tag = Regex.Match(token, @"^</?\s*([a-zA-Z0-9]+)").Groups[1].Value.ToLowerInvariant();
					var closing = token.StartsWith("</", StringComparison.Ordinal);
					// Only the tags below shape the output here, and only links get a span; others
					// such as b, i, u or font are dropped as tags, while Android's fromHtml turns
					// them into style spans.
					switch (tag)
					{
						case "br":
							builder.Append("\n");
							break;
						case "p":
						case "div":
						case "h1":
						case "h2":
						case "h3":
						case "h4":
						case "ul":
						case "ol":
							if (builder.Length() > 0 && !builder.ToString().EndsWith("\n\n", StringComparison.Ordinal))
							{
								builder.Append(builder.ToString().EndsWith("\n", StringComparison.Ordinal) ? "\n" : "\n\n");
							}

							break;
						case "li":
							if (!closing)
							{
								if (builder.Length() > 0 && !builder.ToString().EndsWith("\n", StringComparison.Ordinal))
								{
									builder.Append("\n");
								}

								builder.Append("\u2022 ");
							}

							break;
						case "a":
							if (!closing)
							{
								var match = Regex.Match(token, "href\\s*=\\s*[\"']([^\"']*)[\"']", RegexOptions.IgnoreCase);
								href = match.Success ? System.Net.WebUtility.HtmlDecode(match.Groups[1].Value) : null;
								linkStart = builder.Length();
							}
							else if (href != null)
							{
								builder.SetSpan(new URLSpan(href), linkStart, builder.Length(), SpanTypes.ExclusiveExclusive);
								href = null;
							}

							break;
					}

					continue;
				}

				var text = Regex.Replace(token, @"\s+", " ");
				if (builder.Length() == 0 || builder.ToString().EndsWith("\n", StringComparison.Ordinal))
				{
					text = text.TrimStart();
				}

				builder.Append(System.Net.WebUtility.HtmlDecode(text));
			}

			var result = builder.ToString();
			// This stub cuts trailing new lines and spaces; Android's fromHtml keeps the line
			// breaks that a closing block tag such as </p> leaves at the end.
			var trimmed = result.TrimEnd('\n', ' ');
			if (trimmed.Length < result.Length)
			{
				builder.Delete(trimmed.Length, result.Length);
			}

			return new SpannedString(builder);
		}
	}
}

namespace Android.Text.Method
{
	public interface IMovementMethod : IJavaObject
	{
	}

	public class BaseMovementMethod : Java.Lang.Object, IMovementMethod
	{
	}

	public class ScrollingMovementMethod : BaseMovementMethod
	{
	}

	/// <summary>The movement method of an editable text (a cursor).</summary>
	internal class ArrowKeyMovementMethod : BaseMovementMethod
	{
		internal static readonly ArrowKeyMovementMethod Default = new ArrowKeyMovementMethod();
	}

	/// <summary>Makes the clickable spans of a text view react to taps.</summary>
	public class LinkMovementMethod : ScrollingMovementMethod
	{
		private static readonly LinkMovementMethod instance = new LinkMovementMethod();

		public LinkMovementMethod()
		{
		}

		public static IMovementMethod Instance
		{
			get { return instance; }
		}
	}
}

namespace Android.Text.Style
{
	public abstract class CharacterStyle : Java.Lang.Object
	{
	}

	public class BackgroundColorSpan : CharacterStyle
	{
		public BackgroundColorSpan(int color)
		{
			BackgroundColor = color;
		}

		public int BackgroundColor { get; private set; }
	}

	public abstract class ClickableSpan : CharacterStyle
	{
		public abstract void OnClick(Android.Views.View widget);
	}

	/// <summary>A link of a text from HTML.</summary>
	internal class URLSpan : ClickableSpan
	{
		internal URLSpan(string url)
		{
			URL = url;
		}

		internal string URL { get; private set; }

		/// <summary>Opens the link with the device's browser.</summary>
		public override void OnClick(Android.Views.View widget)
		{
			var intent = new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(URL));
			// Android's URLSpan also adds the browser's application-id extra with the context's
			// package name and catches a missing activity with a logged warning; this stub adds no
			// extra and catches nothing.
			widget.Context.StartActivity(intent);
		}
	}
}
