// Stand-in for the practice's M1 database behind the eService: the practice data file (JSON), held in memory.
// Members in UPPER case are sent as they stand (the names of the wire format); members starting with a lower-case
// letter belong to the stand-in (structure, images, relations) and are never sent. A string value
// "@today[+-N][ HH:mm]", "@quarter[+-N|+-Nq][ HH:mm]", "@quarterend[...]" is a date relative to today (or to the
// file's "today"); "@every HH:mm" in a list item makes the item occur on every date asked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EService
{
    public sealed class PracticeData
    {
        private static readonly Regex DateExpression = new Regex(
            @"^@(?<base>today|quarterend|quarter|every)(?<offset>[+-]\d+q?)?(\s+(?<time>\d{1,2}:\d{2}(:\d{2})?))?$",
            RegexOptions.IgnoreCase);

        public const string WireDateFormat = "yyyy-MM-dd'T'HH:mm:ss";

        public PracticeData(JObject root)
        {
            Root = root;
            Gate = new object();
        }

        public static PracticeData Load(string path)
        {
            using (var reader = new JsonTextReader(new StreamReader(path)) { DateParseHandling = DateParseHandling.None })
            {
                return new PracticeData(JObject.Load(reader));
            }
        }

        public static JToken Parse(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.Load(reader);
            }
        }

        public JObject Root { get; }

        /// <summary>Held while a command reads or changes the data.</summary>
        public object Gate { get; }

        public string LifeId { get { return Root.Value<string>("lifeId"); } }

        public string PracticeUid { get { return Root.Value<string>("practiceUid") ?? LifeId; } }

        public DateTime Today
        {
            get
            {
                string today = Root.Value<string>("today");
                return string.IsNullOrWhiteSpace(today) ? DateTime.Today
                    : DateTime.ParseExact(today.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
        }

        public IEnumerable<JObject> Array(string name)
        {
            return Array(Root, name);
        }

        public static IEnumerable<JObject> Array(JObject owner, string name)
        {
            var array = owner[name] as JArray;
            return array == null ? Enumerable.Empty<JObject>() : array.OfType<JObject>();
        }

        public static JArray ArrayOf(JObject owner, string name)
        {
            var array = owner[name] as JArray;
            if (array == null)
            {
                array = new JArray();
                owner[name] = array;
            }
            return array;
        }

        #region Dates

        /// <summary>Resolves a date expression; other strings are returned unchanged.</summary>
        public string ResolveDate(string value, DateTime occurrence)
        {
            var match = value == null ? null : DateExpression.Match(value.Trim());
            if (match == null || !match.Success)
                return value;
            DateTime today = Today;
            DateTime quarter = new DateTime(today.Year, (today.Month - 1) / 3 * 3 + 1, 1);
            string offset = match.Groups["offset"].Value;
            int amount = 0;
            bool quarters = offset.EndsWith("q", StringComparison.OrdinalIgnoreCase);
            if (offset.Length > 0)
                amount = int.Parse(offset.TrimEnd('q', 'Q'), CultureInfo.InvariantCulture);
            DateTime date;
            switch (match.Groups["base"].Value.ToLowerInvariant())
            {
                case "quarter":
                    date = quarters ? quarter.AddMonths(3 * amount) : quarter.AddDays(amount);
                    break;
                case "quarterend":
                    date = quarters ? quarter.AddMonths(3 * (amount + 1)).AddDays(-1) : quarter.AddMonths(3).AddDays(-1 + amount);
                    break;
                case "every":
                    date = occurrence.AddDays(amount);
                    break;
                default:
                    date = quarters ? today.AddMonths(3 * amount) : today.AddDays(amount);
                    break;
            }
            if (match.Groups["time"].Success)
                date = date.Add(TimeSpan.Parse(match.Groups["time"].Value, CultureInfo.InvariantCulture));
            return date.ToString(WireDateFormat, CultureInfo.InvariantCulture);
        }

        public bool IsEvery(string value)
        {
            return value != null && value.Trim().StartsWith("@every", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Reads a date of the data file or of a command: ISO date/time, "yyyyMMdd" or a date expression.</summary>
        public DateTime? ParseDate(string value, DateTime? occurrence = null)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            value = ResolveDate(value.Trim(), occurrence ?? Today);
            DateTime result;
            if (DateTime.TryParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return result;
            // The calendar date as written; an offset is not converted.
            if (value.Length >= 10 && DateTime.TryParseExact(value.Substring(0, 10), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                DateTime full;
                if (value.Length >= 19 && DateTime.TryParseExact(value.Substring(0, 19), "yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out full))
                    return full;
                return result;
            }
            return DateTime.Parse(value, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Wire

        /// <summary>A copy to send: without the stand-in's own members, with the date expressions resolved.</summary>
        public JToken Wire(JToken token, DateTime occurrence)
        {
            switch (token)
            {
                case JObject obj:
                    var copy = new JObject();
                    foreach (var property in obj.Properties())
                    {
                        if (property.Name.Length > 0 && char.IsLower(property.Name[0]))
                            continue;
                        copy.Add(property.Name, Wire(property.Value, occurrence));
                    }
                    return copy;
                case JArray array:
                    return new JArray(array.Select(item => Wire(item, occurrence)));
                case JValue value when value.Type == JTokenType.String:
                    return new JValue(ResolveDate((string)value.Value, occurrence));
                default:
                    return token.DeepClone();
            }
        }

        public JObject Wire(JObject obj)
        {
            return (JObject)Wire(obj, Today);
        }

        #endregion

        #region Lookups

        public JObject FindUser(string user, string password)
        {
            if (user == null || password == null)
                return null;
            return Array("users").FirstOrDefault(u =>
                string.Equals(u.Value<string>("user"), user, StringComparison.OrdinalIgnoreCase) &&
                u.Value<string>("password") == password);
        }

        public JObject FindEmployee(long id)
        {
            return Array("employees").FirstOrDefault(e => e.Value<long>("ID") == id);
        }

        public JObject FindPatient(long id)
        {
            return Array("patients").FirstOrDefault(p => p.Value<long>("ID") == id);
        }

        /// <summary>All practices with their establishments, each with the ids of its superiors.</summary>
        private IEnumerable<KeyValuePair<long, long[]>> PracticeTree()
        {
            var result = new List<KeyValuePair<long, long[]>>();
            void Walk(IEnumerable<JObject> practices, long[] superiors)
            {
                foreach (var practice in practices)
                {
                    long id = practice.Value<long>("ID");
                    result.Add(new KeyValuePair<long, long[]>(id, superiors));
                    Walk(Array(practice, "ESTABLISHMENTS"), superiors.Concat(new[] { id }).ToArray());
                }
            }
            Walk(Array("practices"), new long[0]);
            return result;
        }

        public bool PracticeExists(long id)
        {
            return PracticeTree().Any(p => p.Key == id);
        }

        /// <summary>Whether what belongs to practice <paramref name="id"/> is seen from practice <paramref name="asked"/>:
        /// the same practice, or one of its establishments.</summary>
        public bool PracticeCovers(long asked, long id)
        {
            if (asked == id)
                return true;
            return PracticeTree().Any(p => p.Key == id && p.Value.Contains(asked));
        }

        /// <summary>A patient belongs to the practice asked when it is kept by that practice, one of its
        /// establishments or the practice above the establishment asked.</summary>
        public bool PatientInPractice(JObject patient, long practiceId)
        {
            long? own = patient.Value<long?>("practiceId");
            return own == null || PracticeCovers(practiceId, own.Value) || PracticeCovers(own.Value, practiceId);
        }

        public long NextPatientFileEntryId()
        {
            long max = 0;
            foreach (var patient in Array("patients"))
                foreach (var entry in Array(patient, "patientFile").Concat(Array(patient, "importantData")))
                    max = Math.Max(max, entry.Value<long>("ID"));
            return max + 1;
        }

        #endregion
    }
}
