// Stand-in for the resource part of Mono.Android: the app's compiled resources are replaced by its resource XML,
// embedded in the app assembly ("Resources/layout/<name>.xml", "Resources/values/*.xml", ...), and the ids of its
// generated Resource class, read by reflection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Android.Host
{
	internal sealed class ResourceTable
	{
		internal const string AndroidNs = "http://schemas.android.com/apk/res/android";

		private static readonly Dictionary<string, string> classToType = new Dictionary<string, string>(StringComparer.Ordinal)
		{
			{ "Animation", "anim" }, { "Anim", "anim" }, { "Animator", "animator" }, { "Array", "array" },
			{ "Attribute", "attr" }, { "Boolean", "bool" }, { "Color", "color" }, { "Dimension", "dimen" },
			{ "Drawable", "drawable" }, { "Font", "font" }, { "Id", "id" }, { "Integer", "integer" },
			{ "Layout", "layout" }, { "Menu", "menu" }, { "Mipmap", "mipmap" }, { "Plurals", "plurals" },
			{ "Raw", "raw" }, { "String", "string" }, { "Style", "style" }, { "Xml", "xml" }
		};

		private readonly Dictionary<int, KeyValuePair<string, string>> byId = new Dictionary<int, KeyValuePair<string, string>>();
		private readonly Dictionary<string, int> byName = new Dictionary<string, int>(StringComparer.Ordinal);
		private readonly Dictionary<string, int> byNameIgnoreCase = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, string> embedded = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, XElement> values = new Dictionary<string, XElement>(StringComparer.Ordinal);
		private readonly Dictionary<string, XDocument> documents = new Dictionary<string, XDocument>(StringComparer.OrdinalIgnoreCase);
		private int nextSyntheticId = 0x7f7f0000;

		internal ResourceTable(Assembly app)
		{
			App = app;

			if (app != null)
			{
				var resourceClass = FindResourceClass(app);
				if (resourceClass != null)
				{
					foreach (var nested in resourceClass.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
					{
						string type;
						if (!classToType.TryGetValue(nested.Name, out type))
						{
							continue;
						}

						foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
						{
							if (field.FieldType != typeof(int))
							{
								continue;
							}

							var id = (int)field.GetValue(null);
							Register(type, field.Name, id);
						}
					}
				}

				foreach (var name in app.GetManifestResourceNames())
				{
					embedded[name] = name;
				}

				foreach (var name in embedded.Keys.Where(n => n.StartsWith("Resources/values/", StringComparison.OrdinalIgnoreCase) && n.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)).OrderBy(n => n, StringComparer.Ordinal).ToList())
				{
					var doc = Load(name);
					if (doc == null || doc.Root == null)
					{
						continue;
					}

					foreach (var element in doc.Root.Elements())
					{
						var itemName = (string)element.Attribute("name");
						if (itemName == null)
						{
							continue;
						}

						var type = element.Name.LocalName;
						if (type == "item")
						{
							type = (string)element.Attribute("type") ?? "item";
						}
						else if (type == "integer-array" || type == "array")
						{
							type = "array";
						}
						else if (type == "string-array")
						{
							type = "array";
						}

						values[Key(type, Normalize(itemName))] = element;
					}
				}
			}

			// Framework resources the app names (android.R).
			Register("anim", "fade_in", Android.Resource.Animation.FadeIn, true);
			// Only these four framework names (fade_in, fade_out, home, edit) are registered, so
			// any other android.R reference resolves to 0 here, while Android resolves every
			// framework resource.
			Register("anim", "fade_out", Android.Resource.Animation.FadeOut, true);
			Register("id", "home", Android.Resource.Id.Home, true);
			Register("id", "edit", Device.EditId, true);
		}

		internal Assembly App { get; private set; }

		internal static Type FindResourceClass(Assembly app)
		{
			var type = app.GetType("VALVIVEX.Norroza.M1.Mobile.Resource", false);
			if (type != null)
			{
				return type;
			}

			try
			{
				return app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
			}
			catch (ReflectionTypeLoadException)
			{
				return null;
			}
		}

		private static string Key(string type, string name)
		{
			return type + "/" + name;
		}

		/// <summary>Resource names in the generated class use '_' where the XML name has '.'.</summary>
		private static string Normalize(string name)
		{
			return name.Replace('.', '_');
		}

		private void Register(string type, string name, int id, bool framework = false)
		{
			var key = Key(type, (framework ? "android:" : string.Empty) + name);
			if (!byName.ContainsKey(key))
			{
				byName[key] = id;
			}

			if (!byNameIgnoreCase.ContainsKey(key))
			{
				byNameIgnoreCase[key] = id;
			}

			if (!byId.ContainsKey(id))
			{
				byId[id] = new KeyValuePair<string, string>(type, (framework ? "android:" : string.Empty) + name);
			}
		}

		/// <summary>The id of a resource, by type and name; 0 when there is none.</summary>
		internal int GetId(string type, string name)
		{
			int id;
			var key = Key(type, Normalize(name));
			// Android matches resource names case-sensitively; here a name that fails the exact
			// lookup can still match one that differs only in case, and LoadXml likewise retries a
			// lowercased file name.
			if (byName.TryGetValue(key, out id) || byNameIgnoreCase.TryGetValue(key, out id))
			{
				return id;
			}

			if (type == "anim" && (byName.TryGetValue(Key("anim", name), out id)))
			{
				return id;
			}

			return 0;
		}

		/// <summary>An id for "@+id/name" that the Resource class lacks, kept for this run.</summary>
		internal int GetOrCreateId(string name)
		{
			var id = GetId("id", name);
			if (id != 0)
			{
				return id;
			}

			lock (byName)
			{
				id = GetId("id", name);
				if (id == 0)
				{
					id = nextSyntheticId++;
					Register("id", name, id);
				}

				return id;
			}
		}

		internal string GetName(int id)
		{
			KeyValuePair<string, string> entry;
			return byId.TryGetValue(id, out entry) ? entry.Value : null;
		}

		internal string GetTypeName(int id)
		{
			KeyValuePair<string, string> entry;
			return byId.TryGetValue(id, out entry) ? entry.Key : null;
		}

		internal string Describe(int id)
		{
			KeyValuePair<string, string> entry;
			return byId.TryGetValue(id, out entry) ? "@" + entry.Key + "/" + entry.Value : "0x" + id.ToString("x8", CultureInfo.InvariantCulture);
		}

		internal Android.Content.Res.Resources.NotFoundException NotFound(int id)
		{
			return new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x", CultureInfo.InvariantCulture) + (GetName(id) != null ? " (" + Describe(id) + ")" : string.Empty));
		}

		/// <summary>Resolves "@type/name", "@+id/name", "@android:type/name" to an id; 0 when it is not a reference.</summary>
		internal int ResolveReference(string reference)
		{
			if (string.IsNullOrEmpty(reference) || (reference[0] != '@' && reference[0] != '?'))
			{
				return 0;
			}

			var text = reference.Substring(1);
			if (text.StartsWith("+", StringComparison.Ordinal))
			{
				text = text.Substring(1);
			}

			var framework = false;
			if (text.StartsWith("android:", StringComparison.Ordinal))
			{
				framework = true;
				text = text.Substring("android:".Length);
			}
			else if (text.StartsWith("*android:", StringComparison.Ordinal))
			{
				framework = true;
				text = text.Substring("*android:".Length);
			}

			var slash = text.IndexOf('/');
			if (slash < 0)
			{
				return 0;
			}

			var type = text.Substring(0, slash);
			var name = text.Substring(slash + 1);
			if (type == "id" && !framework && reference.StartsWith("@+", StringComparison.Ordinal))
			{
				return GetOrCreateId(name);
			}

			if (framework)
			{
				return GetId(type, "android:" + name);
			}

			var id = GetId(type, name);
			if (id == 0 && type == "id")
			{
				id = GetOrCreateId(name);
			}

			return id;
		}

		internal XDocument Load(string logicalName)
		{
			lock (documents)
			{
				XDocument doc;
				if (documents.TryGetValue(logicalName, out doc))
				{
					return doc;
				}

				string actual;
				if (App == null || !embedded.TryGetValue(logicalName, out actual))
				{
					return null;
				}

				using (var stream = App.GetManifestResourceStream(actual))
				{
					doc = XDocument.Load(stream, LoadOptions.SetLineInfo);
				}

				documents[logicalName] = doc;
				return doc;
			}
		}

		internal Stream OpenEmbedded(string logicalName)
		{
			string actual;
			if (App == null || !embedded.TryGetValue(logicalName, out actual))
			{
				return null;
			}

			return App.GetManifestResourceStream(actual);
		}

		internal bool HasEmbedded(string logicalName)
		{
			return embedded.ContainsKey(logicalName);
		}

		/// <summary>The XML file of a resource in a folder (layout, menu, xml, anim, drawable): Resources/folder/name.xml.</summary>
		internal XDocument LoadXml(int id, string folder)
		{
			var name = GetName(id);
			if (name == null)
			{
				throw NotFound(id);
			}

			// A tablet in landscape takes the layout of layout-sw600dp-land where the app has one.
			var config = Device.Configuration;
			// Android picks among all qualified resource folders by the full configuration; here
			// only layout-sw600dp-land is tried, on screens of 600dp or more in landscape, before
			// the plain folder, so qualifiers such as layout-land or values-de are never used.
			var doc = folder == "layout" && config.SmallestScreenWidthDp >= 600 && config.Orientation == Android.Content.Res.Orientation.Landscape
				? Load("Resources/layout-sw600dp-land/" + name + ".xml") : null;
			if (doc == null)
			{
				doc = Load("Resources/" + folder + "/" + name + ".xml");
			}

			if (doc == null)
			{
				doc = Load("Resources/" + folder + "/" + name.ToLowerInvariant() + ".xml");
			}

			if (doc == null)
			{
				throw new Android.Content.Res.Resources.NotFoundException("File Resources/" + folder + "/" + name + ".xml from resource ID #0x" + id.ToString("x", CultureInfo.InvariantCulture) + " not found");
			}

			return doc;
		}

		internal bool HasFile(int id, string folder)
		{
			var name = GetName(id);
			if (name == null)
			{
				return false;
			}

			var prefix = "Resources/" + folder + "/" + name + ".";
			return embedded.Keys.Any(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
		}

		internal XElement GetValue(string type, string name)
		{
			XElement element;
			return values.TryGetValue(Key(type, Normalize(name)), out element) ? element : null;
		}

		internal XElement GetValue(int id, string type)
		{
			var name = GetName(id);
			if (name == null)
			{
				throw NotFound(id);
			}

			var element = GetValue(type, name);
			if (element == null)
			{
				throw NotFound(id);
			}

			return element;
		}

		internal string GetString(int id)
		{
			var name = GetName(id);
			if (name != null && name.StartsWith("android:", StringComparison.Ordinal))
			{
				return FrameworkString(name.Substring("android:".Length)) ?? string.Empty;
			}

			return ResolveText(GetValue(id, "string"));
		}

		private static string FrameworkString(string name)
		{
			switch (name)
			{
				// Android's framework strings follow the device locale; here only these four names
				// have a text, a fixed English one, and GetString gives an empty string for any
				// other framework name.
				case "ok": return "OK";
				case "cancel": return "Cancel";
				case "yes": return "Yes";
				case "no": return "No";
				default: return null;
			}
		}

		internal string[] GetStringArray(int id)
		{
			var element = GetValue(id, "array");
			return element.Elements("item").Select(ResolveText).ToArray();
		}

		/// <summary>The text of a string element as aapt compiles it: references followed, escapes and quotes processed, white space folded.</summary>
		internal string ResolveText(XElement element)
		{
			var raw = element.Value;
			if (raw.StartsWith("@", StringComparison.Ordinal) && !raw.Contains(" "))
			{
				var id = ResolveReference(raw.Trim());
				if (id != 0)
				{
					return GetString(id);
				}
			}

			return Unescape(raw);
		}

		internal static string Unescape(string raw)
		{
			var result = new StringBuilder(raw.Length);
			var quoted = false;
			var pendingSpace = false;

			for (var i = 0; i < raw.Length; i++)
			{
				var c = raw[i];

				if (c == '"')
				{
					quoted = !quoted;
					continue;
				}

				if (!quoted && char.IsWhiteSpace(c))
				{
					pendingSpace = result.Length > 0;
					continue;
				}

				if (pendingSpace)
				{
					result.Append(' ');
					pendingSpace = false;
				}

				if (c == '\\' && i + 1 < raw.Length)
				{
					var next = raw[++i];
					switch (next)
					{
						case 'n': result.Append('\n'); break;
						case 't': result.Append('\t'); break;
						case 'u':
							if (i + 4 < raw.Length)
							{
								int code;
								if (int.TryParse(raw.Substring(i + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
								{
									result.Append((char)code);
									i += 4;
									break;
								}
							}

							result.Append('u');
							break;
						default: result.Append(next); break;
					}

					continue;
				}

				result.Append(c);
			}

			return result.ToString();
		}

		internal string ResolveValueText(string type, string text)
		{
			var depth = 0;
			while (text != null && text.StartsWith("@", StringComparison.Ordinal) && depth++ < 10)
			{
				var id = ResolveReference(text);
				if (id == 0)
				{
					break;
				}

				var name = GetName(id);
				if (name != null && name.StartsWith("android:", StringComparison.Ordinal))
				{
					return FrameworkValue(GetTypeName(id), name.Substring("android:".Length)) ?? text;
				}

				var element = GetValue(GetTypeName(id) ?? type, name ?? string.Empty);
				if (element == null)
				{
					throw NotFound(id);
				}

				text = element.Value.Trim();
			}

			return text;
		}

		private static string FrameworkValue(string type, string name)
		{
			if (type == "color")
			{
				switch (name)
				{
					case "white": return "#ffffffff";
					case "black": return "#ff000000";
					case "transparent": return "#00000000";
				}
			}

			return type == "string" ? FrameworkString(name) : null;
		}

		internal Android.Graphics.Color GetColor(int id)
		{
			var name = GetName(id);
			if (name != null && name.StartsWith("android:", StringComparison.Ordinal))
			{
				// A framework color named other than white, black or transparent comes out opaque
				// black here, where Android would return that color's real value.
				return ParseColor(FrameworkValue("color", name.Substring("android:".Length)) ?? "#ff000000");
			}

			var element = GetValue(id, "color");
			return ParseColor(ResolveValueText("color", element.Value.Trim()));
		}

		internal static Android.Graphics.Color ParseColor(string text)
		{
			if (string.IsNullOrEmpty(text) || text[0] != '#')
			{
				throw new ArgumentException("Unknown color: " + text);
			}

			var hex = text.Substring(1);
			if (hex.Length == 3 || hex.Length == 4)
			{
				hex = string.Concat(hex.Select(c => new string(c, 2)));
			}

			var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			if (hex.Length == 6)
			{
				value |= 0xff000000;
			}

			return new Android.Graphics.Color(unchecked((int)value));
		}

		internal float GetDimension(int id)
		{
			var element = GetValue(id, "dimen");
			return ParseDimension(ResolveValueText("dimen", element.Value.Trim()));
		}

		internal static float ParseDimension(string text)
		{
			text = text.Trim();
			var units = new[] { "dip", "dp", "sp", "px", "pt", "in", "mm" };
			foreach (var unit in units)
			{
				if (text.EndsWith(unit, StringComparison.Ordinal))
				{
					var number = float.Parse(text.Substring(0, text.Length - unit.Length), NumberStyles.Float, CultureInfo.InvariantCulture);
					return Android.Util.TypedValue.ApplyDimension(Android.Util.TypedValue.UnitOf(unit), number, Device.DisplayMetrics);
				}
			}

			return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
		}
	}
}
