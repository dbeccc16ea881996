using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Widget;
using Java.Lang;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Android.Widgets
{
	/// <summary>
	/// The TextModuleView is an extension of a EditText that recognizes special character combinations and invokes
	/// a ClickHandler when one of these options is taped. This way users can be presented with selection options for
	/// replacement strings via long pressing an EditText. The strings of the different options are delimited using commas
	/// </summary>
	public class TextModuleView : TimeoutTextView
	{
		/// <summary>
		/// Raised when a typed code followed by whitespace has no replacement entry.
		/// </summary>
		public event EventHandler<NoModuleFoundEventArgs> NoModuleFound;

		private string _selectionPattern = string.Empty;

		private string _editPattern = string.Empty;

		/// <summary>
		/// Inserted with its first letter upper-cased, e.g. "Please choose".
		/// </summary>
		private string _selectionPlaceholder = "please choose";

		private string _editPlaceholder = "please enter";

		/// <summary>
		/// Contains the default text that will be placed inside a clickable text module.
		/// </summary>
		public string SelectionPlaceholder
		{
			get
			{
				return this._selectionPlaceholder;
			}
			set
			{
				this._selectionPlaceholder = value;
			}
		}

		/// <summary>
		/// Contains the default text that will be placed inside a edit text module.
		/// </summary>
		public string EditPlaceholder
		{
			get
			{
				return this._editPlaceholder;
			}
			set
			{
				this._editPlaceholder = value;
			}
		}

		/// <summary>
		/// Contains the pattern that will be used to parse a selection module.
		/// </summary>
		public string SelectionPattern
		{
			get
			{
				return this._selectionPattern;
			}

			set
			{
				this._selectionPattern = value;
				this.selectionExpression = new Regex(this.SelectionPattern);
				// Anchored at the end with one whitespace character, so a typed code is only
				// replaced once a space follows it, e.g. "Hi #greet ".
				this.selectionExpressionUsedForInput = new Regex(this.SelectionPattern + @"\s$");
			}
		}

		/// <summary>
		/// Determines if the TextModules should be parsed or not.
		/// </summary>
		public bool TextModulesEnabled { get; set; }

		/// <summary>
		/// Contains the pattern that will be used to parse an edit module.
		/// </summary>
		public string EditPattern
		{
			get
			{
				return this._editPattern;
			}

			set
			{
				this._editPattern = value;
				this.editExpression = new Regex(this.EditPattern);
			}
		}

		private Dictionary<string, string> replacements = new Dictionary<string, string>();

		private Regex selectionExpression;

		private Regex selectionExpressionUsedForInput;

		private Regex editExpression;

		/// <summary>
		/// Holds the last value passed to SetSpannableString; typing does not update it.
		/// </summary>
		private SpannableString ss;

		private string origin = string.Empty;

		public TextModuleView(Context context) : base(context)
		{
			this.Init();
		}

		public TextModuleView(Context context, IAttributeSet attr) : base(context, attr)
		{
			this.Init();
		}

		public TextModuleView(Context context, IAttributeSet attr, int defStyleAttr) : base(context, attr, defStyleAttr)
		{
			this.Init();
		}

		public TextModuleView(Context context, IAttributeSet attr, int defStyleAttr, int defStyleRef) : base(context, attr, defStyleAttr, defStyleRef)
		{
			this.Init();
		}

		public TextModuleView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			this.Init();
		}

		private bool initialized = false;

		private void Init()
		{
			// The guard keeps TextChanged from being subscribed twice.
			if (this.initialized == true)
			{
				return;
			}

			// '#' followed by characters other than whitespace, comma, period, '#', parentheses or
			// brackets, e.g. "#abc." matches "#abc".
			this.SelectionPattern = @"[#][^\s,\.#\u000A\(\)\[\]]+";
			this.EditPattern = @"\|";

			// ClickableSpan clicks are only delivered while a LinkMovementMethod is set.
			this.MovementMethod = new LinkMovementMethod();
			this.TextChanged += this.TextModuleView_TextChanged;

			this.initialized = true;
		}

		public void OnNoModuleFound(string code)
		{
			EventHandler<NoModuleFoundEventArgs> handler = this.NoModuleFound;

			if (handler != null)
			{
				handler(sender: this, e: new NoModuleFoundEventArgs
				{
					Code = code
				});
			}
		}

		private void TextModuleView_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Deletions never trigger a replacement.
			if (e.BeforeCount > e.AfterCount)
			{
				return;
			}

			if (e.Text != null && e.Text.Count() > 0)
			{
				var origin = string.Empty;
				var newCursorPos = 0;
				SpannableString newText;

				if (this.CheckForTextModule(origin: this.TextFormatted, cursorPos: e.Start + e.AfterCount, newText: out newText, newCursorPos: out newCursorPos))
				{
					// Setting the text raises TextChanged again, so the check runs once more over
					// the new text.
					this.SetSpannableString(newText);
					this.SetSelection(newCursorPos);
				}
			}
		}

		/// <summary>
		/// Inserts text into the text view at the current cursor position and
		/// creates spannable text modules out of the passed in text if necessary.
		/// </summary>
		/// <param name="text">The text to be inserted and parsed.</param>
		public void InsertText(string text)
		{
			// prefix and suffix are always null here, so nothing is added around the text.
			ICharSequence before = null;
			ICharSequence suffix = null;
			SpannableString ss = null;

			// With no cursor (-1), the inserted text replaces the whole content.
			if (this.SelectionStart > -1)
			{
				var spann = new SpannableStringBuilder();
				spann.Append(this.TextFormatted.SubSequenceFormatted(0, this.SelectionStart));
				spann.Append(text);
				spann.Append(this.TextFormatted.SubSequenceFormatted(this.SelectionStart, this.TextFormatted.Count()));

				ss = CreateSpannableString(view: this, origin: new SpannableString(spann), prefix: before, suffix: suffix, useTextModules: this.TextModulesEnabled);
			}
			else
			{
				ss = CreateSpannableString(view: this, origin: text, prefix: before, suffix: suffix, useTextModules: this.TextModulesEnabled);
			}

			this.SetSpannableString(ss);
		}

		/// <summary>
		/// Replaces a known code plus its trailing whitespace just before the cursor. Example: "Hi
		/// #greet " with the cursor at 10 and greet → "Hello" gives "Hi Hello" with the cursor at
		/// 8. An unknown code raises NoModuleFound and returns false.
		/// </summary>
		private bool CheckForTextModule(ICharSequence origin, int cursorPos, out SpannableString newText, out int newCursorPos)
		{
			newText = new SpannableString(origin);
			newCursorPos = cursorPos;

			if (origin == null || origin.Count() < 1)
			{
				return false;
			}

			// cursorPos must lie within 0..length.
			var before = newText.SubSequence(0, cursorPos);
			var after = newText.SubSequence(cursorPos, newText.Count());

			if (this.TextModulesEnabled)
			{
				var matches = this.selectionExpressionUsedForInput.Matches(before);

				if (matches.Count > 0)
				{
					// The pattern is anchored at the end, so there is at most one match.
					var match = matches[0];
					var code = match.Value;
					// Drops the '#' and the trailing whitespace character, then lower-cases the
					// code to match the keys set by SetReplacementList.
					var searchCode = code.Substring(1, code.Length - 2).ToLower();
					var replacement = string.Empty;

					if (this.replacements.TryGetValue(searchCode, out replacement))
					{
						var start = match.Index;
						var end = match.Index + match.Length;
						// The replacement is parsed too, so codes inside it become clickable
						// modules.
						var spannable = CreateSpannableString(view: this, origin: replacement, prefix: null, suffix: null, useTextModules: true);

						var firstPart = origin.SubSequenceFormatted(0, start);
						var lastPart = origin.SubSequenceFormatted(end, origin.Count());

						if (spannable == null)
						{
							var spann = new SpannableStringBuilder();
							spann.Append(firstPart);
							spann.Append(replacement);
							newCursorPos = spann.Length();
							spann.Append(lastPart);
							newText = new SpannableString(spann);
						}
						else
						{
							var spann = new SpannableStringBuilder();
							spann.Append(firstPart);
							spann.Append(spannable);
							newCursorPos = spann.Length();
							spann.Append(lastPart);
							newText = new SpannableString(spann);
						}
						return true;
					}
					else
					{
						this.OnNoModuleFound(searchCode);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Sets a list of replacement strings to use when replacing static text modules.
		/// </summary>
		/// <param name="list">A enumerable contiaining the replacement text.</param>
		public void SetReplacementList(IEnumerable<ReplacementText> list)
		{
			// Replaces the whole map. A null list or a null Key throws; with duplicate keys, the
			// later entry wins.
			this.replacements.Clear();

			foreach (var replacement in list)
			{
				var key = replacement.Key.ToLower();
				if (this.replacements.ContainsKey(key))
				{
					this.replacements[key] = replacement.Text;
				}
				else
				{
					this.replacements.Add(key, replacement.Text);
				}
			}
		}
		/// <summary>
		/// Returns the current spannable string.
		/// </summary>
		/// <returns></returns>
		public SpannableString GetSpannableString()
		{
			return this.ss;
		}

		/// <summary>
		/// Sets the textview to display the given spannable string.
		/// </summary>
		/// <param name="ss">ss</param>
		public void SetSpannableString(SpannableString ss)
		{
			this.ss = ss;
			this.TextFormatted = ss;
			this.MovementMethod = new LinkMovementMethod();
		}

		/// <summary>
		/// Creates spannable string from the given string. If TextModules are enabled any bracket enclosed or pipe text
		/// is converted and replaced as spannable text with a ClickHandler to replace the text module.
		/// </summary>
		/// <param name="view">The TextModuleView to use to format the given text.</param>
		/// <param name="origin">The origin text.</param>
		/// <param name="prefix">The formatted text that will be put before the origin text.</param>
		/// <param name="suffix">The formatted text that will be put after the origin text.</param>
		/// <param name="useTextModules">If TextModules should be used for spannable string generation or not.</param>
		/// <returns>A enumerable containing special formatted text (maybe clickable via events) and normal text.</returns>
		internal static SpannableString CreateSpannableString(TextModuleView view, string origin, ICharSequence prefix, ICharSequence suffix, bool useTextModules)
		{
			return CreateSpannableString(view: view, origin: new SpannableString(origin), prefix: prefix, suffix: suffix, useTextModules: useTextModules);
		}

		/// <summary>
		/// Creates spannable string from the given string. If TextModules are enabled any bracket enclosed or pipe text
		/// is converted and replaced as spannable text with a ClickHandler to replace the text module.
		/// </summary>
		/// <param name="view">The TextModuleView to use to format the given text.</param>
		/// <param name="origin">The origin text.</param>
		/// <param name="prefix">The formatted text that will be put before the origin text.</param>
		/// <param name="suffix">The formatted text that will be put after the origin text.</param>
		/// <param name="useTextModules">If TextModules should be used for spannable string generation or not.</param>
		/// <returns>A enumerable containing special formatted text (maybe clickable via events) and normal text.</returns>
		internal static SpannableString CreateSpannableString(TextModuleView view, ICharSequence origin, ICharSequence prefix, ICharSequence suffix, bool useTextModules)
		{
			if (view == null)
			{
				throw new ArgumentNullException("view");
			}

			if (origin == null)
			{
				throw new ArgumentNullException("origin");
			}

			if (useTextModules)
			{
				var spannable = new SpannableStringBuilder(origin);

				// A blank placeholder becomes "", which leaves a zero-length span with nothing to
				// click.
				string originalSelectionPlaceholder = string.IsNullOrWhiteSpace(view.SelectionPlaceholder) ? "" : view.SelectionPlaceholder.First().ToString().ToUpper() + view.SelectionPlaceholder.Substring(1);
				string originalEditPlaceholder = string.IsNullOrWhiteSpace(view.EditPlaceholder) ? "" : view.EditPlaceholder.First().ToString().ToUpper() + view.EditPlaceholder.Substring(1);

				var processableSpannable = new SpannedString(spannable);

				// Process Selection Modules
				var selectionMatch = view.selectionExpression.Match(processableSpannable.SubSequence(0, processableSpannable.Count()));

				if (selectionMatch.Success)
				{
					do
					{
						var start = selectionMatch.Index;
						var end = selectionMatch.Index + selectionMatch.Length;
						var code = selectionMatch.Value.Substring(1, selectionMatch.Value.Length - 1).ToLower();
						var modules = "";
						var replacement = "";

						if (view.replacements.TryGetValue(code, out replacement))
						{
							// Options are split on commas, trimmed, and empty ones dropped: "a,
							// b,,c" → ["a","b","c"].
							var moduleList = replacement
								.Split(',')
								.Select(s => s.Trim())
								.Where(s => s != string.Empty)
								.ToArray();

							var clickableSpan = new MyClickableSpan(view: view, caption: originalSelectionPlaceholder, modules: moduleList);

							spannable.Replace(start, end, originalSelectionPlaceholder);
							spannable.SetSpan(clickableSpan, start, start + originalSelectionPlaceholder.Length, SpanTypes.ExclusiveExclusive);

							// prefix and suffix are added once per replaced module, not once per
							// call.
							if (prefix != null)
							{
								spannable.Insert(0, prefix);
							}

							if (suffix != null)
							{
								spannable.Append(suffix);
							}

							// Offsets shift after a replacement, so the search restarts from 0.
							// The placeholder must not match SelectionPattern, or this loop never
							// ends.
							selectionMatch = view.selectionExpression.Match(spannable.ToString());
						}
						else
						{
							// An unknown code stays in the text, and the search resumes after it
							// so it is not matched again.
							selectionMatch = view.selectionExpression.Match(spannable.ToString(), end);
						}
					}
					while (selectionMatch.Success);
				}

				// Process Edit Modules
				var match = view.editExpression.Match(spannable.ToString());

				while (match.Success)
				{
					var start = match.Index;
					var end = match.Index + match.Length;
					var clickableSpan = new MyClickableSpan(view: view, caption: originalEditPlaceholder);

					spannable.Replace(start, end, originalEditPlaceholder);
					spannable.SetSpan(clickableSpan, start, start + originalEditPlaceholder.Length, SpanTypes.ExclusiveExclusive);

					if (prefix != null)
					{
						spannable.Insert(0, prefix);
					}

					if (suffix != null)
					{
						spannable.Append(suffix);
					}

					// The search restarts from 0, so the edit placeholder must not match
					// EditPattern.
					match = view.editExpression.Match(spannable.ToString());
				}

				return new SpannableString(spannable);
			}
			else
			{
				// With modules disabled, the result is a plain copy and no codes are parsed.
				return new SpannableString(origin);
			}
		}

		public void SetTextModule(string text, TextView.BufferType type)
		{
			var spannable = CreateSpannableString(view: this, origin: text, prefix: null, suffix: null, useTextModules: this.TextModulesEnabled);

			if (spannable != null)
			{
				this.SetSpannableString(spannable);
			}
			else
			{
				base.SetText(text, type);
			}
		}
	}
}
