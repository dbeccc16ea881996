/*
 * Returns text in which every case-insensitive occurrence of a search term has a background
 * colour, for display in Android views.
 */
using System;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools
{
	public abstract class Text
	{
		public static Java.Lang.ICharSequence CreateHighlightText(string text, string highlightText, Color highlightColor)
		{
			if (String.IsNullOrWhiteSpace(text))
			{
				return new SpannableString("");
			}
			if (String.IsNullOrWhiteSpace(highlightText))
			{
				return new SpannableString(text);
			}

			SpannableString spannableText = new SpannableString(text);

			int pos = 0;
			// Each match gets its own span object, and the search resumes after that match, so
			// matches never overlap: "abcABC" with "bc" marks 1–3 and 4–6, then the loop stops as
			// pos reaches 6.
			while ((pos = text.IndexOf(highlightText, pos, StringComparison.OrdinalIgnoreCase)) >= 0)
			{
				int pos2 = pos + highlightText.Length;

				spannableText.SetSpan(new BackgroundColorSpan(highlightColor), pos, pos2, SpanTypes.ExclusiveExclusive);
				pos = pos2;
				if (pos >= text.Length) break;
			}

			return spannableText;
		}
	}
}
