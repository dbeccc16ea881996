/*
 * Builds display strings for times, durations, addresses, people, phone numbers, insurance cards,
 * long-term medications and billing certificates. The few fixed words come from a German or
 * English table, chosen by the current culture. Most builders follow one pattern: a counter
 * starting at -1 goes up for each non-blank piece, and a format item for that index is appended to
 * a template, often through GenerateFormatItem. The value is stored at the same index, and one
 * string.Format call renders the whole string. Separators are usually written only when a flag
 * shows an earlier piece was present. Ages are measured against today's date by the private Age
 * helpers.
 */
using System; 
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Properties;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Formatting
{
    /// <summary>
    /// Keys for the fixed words that GetLocalizedString returns; each key has a German and an
    /// English text.
    /// </summary>
    public enum StringType
    {
        Year,
        Years,
        Time,
        POBox,
        MinutesShort,
        HoursShort,
        Day,
        Days,
        Phone,
        Cellphone,
        Fax,
        Modem
    }

    public enum PhoneNumberFormat
    {
        Standard
    }

    public enum DateTimeFormat
    {
        ShortTimeOfDay,
        LongTimeOfDay,
        ShortDate
    }

    /// <summary>
    /// Long differs from Standard only by appending the country when one is given.
    /// </summary>
    public enum AddressFormat
    {
        Standard,
        Long
    }

    /// <summary>
    /// Short gives title, surname, forename, sex, birth date and age; ShortWithoutName keeps only
    /// sex, birth date and age; Name gives title, forename and surname; NameAndAge adds the age to
    /// that.
    /// </summary>
    public enum PersonFormat
    {
        Short,
        ShortWithoutName,
        NameAndAge,
        Name,
    }

    public enum InsuranceCardFormat
    {
        Short
    }

    public static class Formatter
    {
        /// <summary>
        /// Unit that FormatMinutes chose for its number, handed back through an out parameter so
        /// callers can use the value without parsing the text.
        /// </summary>
        public enum MinuteFormat
        {
            Minute,
            Hour,
            Day
        }

        /// <summary>
        /// Calculates the age of a person in a given period of time.
        /// </summary>
        /// <param name="birthDay">The date the person has been born.</param>
        /// <param name="dueDate">The limiting date for the calculated age.</param>
        /// <returns>The age of the person at the occurrence of the due date.</returns>
        private static int Age(DateTime birthDay, DateTime dueDate)
        {
            DateTime now = dueDate;
            int age = now.Year - birthDay.Year;

            // Counts whole years: the plain year difference is reduced by one when the birthday
            // has not yet come in the due date's year. Example: born in June, due date in March 24
            // calendar years later gives 24 at first; the due date moved back 24 years lands in
            // March, before the birthday, so 23 is returned.
            if (birthDay > now.AddYears(-age))
            {
                age--;
            }

            return age;
        }

        /// <summary>
        /// Calculates the relative age of a person in relation to the actual date (includes the actual date).
        /// </summary>
        /// <param name="birthDay">The date the person has been born.</param>
        /// <returns>The age of the person at the occurrence of the current date.</returns>
        private static int Age(DateTime birthDay)
        {
            // Uses DateTime.Today, so the time of day is ignored and the age changes at local
            // midnight.
            return Age(birthDay, DateTime.Today);
        }

        public static string GetLocalizedString(StringType t)
        {
            // The parent culture is used so that a specific German culture such as de-DE maps to
            // the neutral culture whose English name is German; every other language gets the
            // English table.
            string identifier = CultureInfo.CurrentCulture.Parent != null ? CultureInfo.CurrentCulture.Parent.EnglishName : CultureInfo.CurrentCulture.EnglishName;
            if (string.Compare(identifier, "German", StringComparison.OrdinalIgnoreCase) == 0)
            {
                switch (t)
                {
                    case StringType.Year:
                        return "Jahr";

                    case StringType.Years:
                        return "Jahre";

                    case StringType.Time:
                        return "Uhr";

                    case StringType.POBox:
                        return "Postfach";

                    case StringType.MinutesShort:
                        return "Min.";

                    case StringType.HoursShort:
                        return "Std.";

                    case StringType.Day:
                        return "Tag";

                    case StringType.Days:
                        return "Tage";

                    case StringType.Phone:
                        return "Telefon";

                    case StringType.Cellphone:
                        return "Handy";

                    case StringType.Fax:
                        return "Fax";

                    case StringType.Modem:
                        return "Modem";
                    // Unknown values give an empty string rather than an error.
                    default:
                        return string.Empty;
                }
            }
            else
            {
                switch (t)
                {
                    case StringType.Year:
                        return "year";

                    case StringType.Years:
                        return "years";

                    // English has no word after a clock time, so Time is empty and LongTimeOfDay
                    // output ends in a space.
                    case StringType.Time:
                        return string.Empty;

                    case StringType.POBox:
                        return "P.O. Box";

                    case StringType.MinutesShort:
                        return "min";

                    case StringType.HoursShort:
                        return "hrs";

                    case StringType.Day:
                        return "day";

                    case StringType.Days:
                        return "days";

                    case StringType.Phone:
                        return "phone";

                    case StringType.Cellphone:
                        return "cellphone";

                    case StringType.Fax:
                        return "fax";

                    case StringType.Modem:
                        return "modem";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Writes the parts in the order index, alignment, format, which is the order composite
        /// formatting expects; index 2 with alignment -10 and format d gives {2,-10:d}, and with
        /// neither gives {2}.
        /// </summary>
        private static string GenerateFormatItem(int index, string formatString = null, string alignment = null)
        {
            string result = string.Empty;
            result += "{" + index.ToString();
            if (!string.IsNullOrWhiteSpace(alignment))
            {
                result += "," + alignment;
            }

            if (!string.IsNullOrWhiteSpace(formatString))
            {
                result += ":" + formatString;
            }

            result += "}";
            return result;
        }

        public static string FormatMinutes(double minutes, out int convertedValue, out MinuteFormat convertedFormat)
        {
            string unit = string.Empty;
            // Rounds to whole minutes with Math.Round's default midpoint rule, which rounds halves
            // to even, so 2.5 becomes 2; the largest unit that fits at least once is then chosen
            // and the number is truncated to it.
            int totalMinutes = (int)Math.Round(minutes, 0);
            int value = 0;
            convertedFormat = MinuteFormat.Minute;
            convertedValue = totalMinutes;

            // Example: 3000 minutes gives 3000 / 1440 = 2 days, shown as '2 days'; 90 minutes
            // gives 0 days and 1 hour, shown as '1 hrs' with the remaining 30 dropped; 45 minutes
            // stays '45 min'.
            int quotientDays = totalMinutes / (60 * 24);
            if (quotientDays == 0)
            {
                int quotientHours = totalMinutes / 60;
                if (quotientHours == 0)
                {
                    value = totalMinutes % 60;
                    unit = GetLocalizedString(StringType.MinutesShort);
                }
                else
                {
                    value = totalMinutes / 60;
                    unit = GetLocalizedString(StringType.HoursShort);
                    convertedFormat = MinuteFormat.Hour;
                }
            }
            else
            {
                value = quotientDays;
                // Exactly one day takes the singular word.
                unit = value > 1 ? GetLocalizedString(StringType.Days) : GetLocalizedString(StringType.Day);
                convertedFormat = MinuteFormat.Day;
            }

            convertedValue = value;
            return string.Format("{0} {1}", value, unit);
        }

        /// <summary>
        /// Overload for callers that need only the text.
        /// </summary>
        public static string FormatMinutes(double minutes)
        {
            MinuteFormat outFormat;
            int convertedValue;
            return FormatMinutes(minutes, out convertedValue, out outFormat);
        }

        public static string FormatDateTime(DateTimeFormat format, DateTime? dateTime)
        {
            // There are four slots but at most two are used; when dateTime is null in a named
            // format the template stays empty and an empty string is returned.
            string sTemplate = string.Empty;
            object[] aArgs = new object[4];
            int index = -1;
            switch (format)
            {
                case DateTimeFormat.ShortTimeOfDay:
                    if (dateTime.HasValue)
                    {
                        index++;
                        sTemplate += "{" + index + ":t}";
                        aArgs[index] = dateTime;
                    }

                    break;

                case DateTimeFormat.LongTimeOfDay:
                    if (dateTime.HasValue)
                    {
                        index++;
                        // The increments run left to right, giving '{0:t} {1}': the time goes to
                        // slot 0 and the localized clock word to slot 1.
                        sTemplate += "{" + index + ":t} {" + ++index + "}";
                        aArgs[index - 1] = dateTime;
                        aArgs[index] = GetLocalizedString(StringType.Time);
                    }

                    break;

                case DateTimeFormat.ShortDate:
                    if (dateTime.HasValue)
                    {
                        index++;
                        sTemplate += "{" + index + ":d}";
                        aArgs[index] = dateTime;
                    }

                    break;

                default:
                    // Any other enum value uses the 'g' pattern (short date plus short time)
                    // without a null check; a null argument formats as empty text, so the result
                    // is empty.
                    sTemplate += "{" + ++index + ":g}";
                    aArgs[index] = dateTime;
                    break;
            }

            return string.Format(sTemplate, aArgs);
        }

        public static string FormatTimeSpan(DateTimeFormat format, DateTime from, DateTime? to)
        {
            string sTemplate = string.Empty;
            object[] aArgs = new object[4];
            int index = -1;
            string timeFormat = "g";
            // Equal endpoints collapse to one value, so a zero-length span prints only the start.
            if (to != null && to.HasValue && from == to.Value)
            {
                to = null;
            }

            // Both time-of-day formats show date and time ('g'); ShortDate and any other value
            // show only the date ('d').
            switch (format)
            {
                case DateTimeFormat.ShortTimeOfDay:
                case DateTimeFormat.LongTimeOfDay:
                    timeFormat = "g";
                    break;

                case DateTimeFormat.ShortDate:
                    timeFormat = "d";
                    break;

                default:
                    timeFormat = "d";
                    break;
            }

            index++;
            // With 'd' and two different days the template becomes '{0:d} - {1:d}', both rendered
            // with the current culture's short date pattern.
            sTemplate += "{" + index + ":" + timeFormat + "}";
            aArgs[index] = from;
            if (to != null && to.HasValue)
            {
                index++;
                sTemplate += " - {" + index + ":" + timeFormat + "}";
                aArgs[index] = to.Value;
            }

            return string.Format(sTemplate, aArgs);
        }

        public static string FormatAddress(AddressFormat format, string street = null, string city = null, string zip = null, string country = null, string poBox = null, string housenumber = null)
        {
            string text = string.Empty;
            // Five slots cover the longest path: street, house number, zip, city and country.
            string[] aArgs = new string[5];
            int index = -1;

            // Values are passed as format arguments and not pasted into the template, so braces
            // inside user data are never read as format items.
            if (!string.IsNullOrWhiteSpace(street))
            {
                ++index;
                text += GenerateFormatItem(index);
                aArgs[index] = street;
                if (!string.IsNullOrWhiteSpace(housenumber))
                {
                    ++index;
                    text += " " + GenerateFormatItem(index);
                    aArgs[index] = housenumber;
                }
            }
            else
            {
                // Without a street the address is shown as a post office box with the localized
                // prefix, even when poBox is blank.
                ++index;
                text += GetLocalizedString(StringType.POBox) + " ";
                text += GenerateFormatItem(index);
                aArgs[index] = poBox;
            }

            if (!string.IsNullOrWhiteSpace(zip) || !string.IsNullOrWhiteSpace(city))
            {
                index++;
                // index is raised once before and once inside this expression, so zip and city get
                // consecutive slots; both slots are filled when either is present, a missing one
                // rendering as empty. Example: street S, number N, zip Z, city C gives '{0} {1},
                // {2} {3}', rendered 'S N, Z C'.
                text += ", " + GenerateFormatItem(index) + " " + GenerateFormatItem(++index);
                aArgs[index - 1] = zip;
                aArgs[index] = city;
            }

            // Long format
            if (format == AddressFormat.Long && !string.IsNullOrWhiteSpace(country))
            {
                index++;
                text += ", " + GenerateFormatItem(index);
                aArgs[index] = country;
            }

            return string.Format(text, aArgs);
        }

        public static string FormatUsername(string forename = null, string surname = null, string user = null)
        {
            // Falls back to the user name only when both name parts are blank; otherwise forename
            // and surname are joined with one space, even when one of them is null.
            if (string.IsNullOrWhiteSpace(surname) && string.IsNullOrWhiteSpace(forename))
            {
                return !string.IsNullOrWhiteSpace(user) ? user : string.Empty;
            }
            else
            {
                return string.Format("{0} {1}", forename, surname);
            }
        }

        public static string FormatPerson(PersonFormat format, string forename = null, string surname = null, string sex = null, DateTime? dayOfBirth = null, string title = null)
        {
            string sTemplate = string.Empty;
            // Six slots match the longest Short output: title, surname, forename, sex, birth date
            // and age.
            object[] aArgs = new object[6];
            int index = -1;
            bool nameExists = false;
            bool lastNameExists = false;
            bool sexExists = false;
            bool titleExists = false;
            // Presence is tested with IsNullOrEmpty, so whitespace-only values count as present
            // here, unlike the address, phone and card builders.
            nameExists = !string.IsNullOrEmpty(forename);
            lastNameExists = !string.IsNullOrEmpty(surname);
            titleExists = !string.IsNullOrEmpty(title);

            switch (format)
            {
                case PersonFormat.NameAndAge:
                case PersonFormat.Name:
                    // The title is shown only next to a name, never on its own.
                    if ((nameExists || lastNameExists) && titleExists)
                    {
                        ++index;
                        sTemplate += "{" + index + "} ";
                        aArgs[index] = title;
                    }

                    if (!string.IsNullOrEmpty(forename))
                    {
                        ++index;
                        sTemplate += "{" + index + "}";
                        aArgs[index] = forename;
                    }

                    if (!string.IsNullOrEmpty(surname))
                    {
                        ++index;
                        if (nameExists)
                        {
                            sTemplate += " ";
                        }

                        sTemplate += "{" + index + "}";
                        aArgs[index] = surname;
                    }

                    // Example for NameAndAge with title T, forename F, surname S and age 34: the
                    // template '{0} {1} {2}, {3} years' renders 'T F S, 34 years'; an age of
                    // exactly 1 takes the singular word.
                    if (dayOfBirth.HasValue && format == PersonFormat.NameAndAge)
                    {
                        index++;
                        int age = Age(dayOfBirth.Value);
                        string append = age != 1 ? GetLocalizedString(StringType.Years) : GetLocalizedString(StringType.Year);
                        if (nameExists || lastNameExists)
                        {
                            sTemplate += ", {" + index + "} " + append;
                        }
                        else
                        {
                            sTemplate += "{" + index + "} " + append;
                        }

                        aArgs[index] = age;
                    }

                    break;

                // Handles Short and ShortWithoutName; each title and name block also tests for
                // Short, so ShortWithoutName shows only sex, birth date and age.
                default:
                    if (format == PersonFormat.Short && (lastNameExists || nameExists) && titleExists)
                    {
                        ++index;
                        sTemplate += "{" + index + "} ";
                        aArgs[index] = title;
                    }

                    if (format == PersonFormat.Short && lastNameExists)
                    {
                        ++index;
                        sTemplate += "{" + index + "}";
                        aArgs[index] = surname;
                    }

                    if (format == PersonFormat.Short && nameExists)
                    {
                        ++index;
                        if (lastNameExists)
                        {
                            // Short puts the surname first, so the forename follows after a comma.
                            sTemplate += ", {" + index + "}";
                        }
                        else
                        {
                            sTemplate += "{" + index + "}";
                        }

                        aArgs[index] = forename;
                    }

                    if (!string.IsNullOrEmpty(sex))
                    {
                        sexExists = true;
                        ++index;
                        // Sex gets a leading comma only when a Short name precedes it.
                        if (format == PersonFormat.Short && (nameExists || lastNameExists))
                        {
                            sTemplate += ", {" + index + "}";
                        }
                        else
                        {
                            sTemplate += "{" + index + "}";
                        }

                        aArgs[index] = sex;
                    }

                    if (dayOfBirth.HasValue)
                    {
                        index++;
                        int age = Age(dayOfBirth.Value);
                        string append = age != 1 ? GetLocalizedString(StringType.Years) : GetLocalizedString(StringType.Year);
                        // Birth date and age take two consecutive slots through the inline
                        // increment. Example for Short with surname S, forename F, sex m and age
                        // 1: 'S, F, m, <short date>, 1 year'.
                        if ((format == PersonFormat.Short && (nameExists || lastNameExists)) || sexExists)
                        {
                            sTemplate += ", {" + index + "}, {" + ++index + "} " + append;
                        }
                        else
                        {
                            // With nothing written before it, the date is preceded by one space
                            // instead of a comma.
                            sTemplate += " {" + index + "}, {" + ++index + "} " + append;
                        }

                        // The birth date is turned into text with the current culture's short date
                        // pattern beforehand, because its format item has no format string.
                        aArgs[index - 1] = dayOfBirth.Value.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                        aArgs[index] = age;
                    }

                    break;
            }

            return string.Format(sTemplate, aArgs);
        }

        public static string FormatPhoneNumber(PhoneNumberFormat format, string code = null, string areaCode = null, string countryCode = null)
        {
            // Arguments go into a growing list, so there is no fixed slot count to keep in step
            // with the pieces.
            StringBuilder number = new StringBuilder();
            List<object> args = new List<object>();
            int index = -1;
            bool countryCodeExists = false;
            bool areaCodeExists = false;

            // Country code
            if (!string.IsNullOrWhiteSpace(countryCode))
            {
                ++index;
                number.Append(GenerateFormatItem(index));
                args.Add(countryCode);
                countryCodeExists = true;
            }

            // Area code
            if (!string.IsNullOrWhiteSpace(areaCode))
            {
                index++;
                if (countryCodeExists)
                {
                    number.Append(" ");
                }

                number.Append(GenerateFormatItem(index));
                args.Add(areaCode);
                areaCodeExists = true;
            }

            // Number
            if (!string.IsNullOrWhiteSpace(code))
            {
                index++;
                // A space is added only after a piece that was written; country C, area A and
                // number N give 'C A N', and all blank gives an empty string.
                if (areaCodeExists || countryCodeExists)
                {
                    number.Append(" ");
                }

                number.Append(GenerateFormatItem(index));
                args.Add(code);
            }

            return string.Format(number.ToString(), args.ToArray());
        }

        public static string FormatPhoneNumberDescription(string type = null, string comment = null)
        {
            // Joins type and comment with ' - ' when both are present, otherwise returns whichever
            // is present; when both are blank the comment is returned, with null becoming an empty
            // string.
            if (string.IsNullOrWhiteSpace(type))
            {
                return string.Format("{0}", comment);
            }

            if (string.IsNullOrWhiteSpace(comment))
            {
                return string.Format("{0}", type);
            }

            return string.Format("{0} - {1}", type, comment);
        }

        public static string FormatInsuranceCard(InsuranceCardFormat format, string cardType, string lastReadDate = null, string dmp = null, string personGroup = null)
        {
            // Pieces appear in the order last read date, card type, DMP value, person group, each
            // after ', ' when an earlier piece was written; blank inputs are skipped.
            StringBuilder desc = new StringBuilder();
            List<object> args = new List<object>();
            int index = -1;
            bool lastReadDateExists = false;
            bool cardTypeExists = false;
            bool dmpExists = false;

            // Last read date
            if (!string.IsNullOrWhiteSpace(lastReadDate))
            {
                ++index;
                desc.Append(GenerateFormatItem(index));
                args.Add(lastReadDate);
                lastReadDateExists = true;
            }

            // Card type
            if (!string.IsNullOrWhiteSpace(cardType))
            {
                index++;
                if (lastReadDateExists)
                {
                    desc.Append(", ");
                }

                desc.Append(GenerateFormatItem(index));
                args.Add(cardType);
                cardTypeExists = true;
            }

            // Dmp
            if (!string.IsNullOrWhiteSpace(dmp))
            {
                index++;
                if (cardTypeExists || lastReadDateExists)
                {
                    desc.Append(", ");
                }

                desc.Append(GenerateFormatItem(index));
                args.Add(dmp);
                dmpExists = true;
            }

            // Person Group
            if (!string.IsNullOrWhiteSpace(personGroup))
            {
                index++;
                if (cardTypeExists || lastReadDateExists || dmpExists)
                {
                    desc.Append(", ");
                }

                desc.Append(GenerateFormatItem(index));
                args.Add(personGroup);
            }

            return string.Format(desc.ToString(), args.ToArray());
        }

        public static string FormatLongTermMedication(string pzn, string drug, DateTime? start, DateTime? end)
        {
            string startTemplate = null;
            string endTemplate = null;
            // Only a non-blank drug is trimmed; a blank one is dropped later by the Where filter.
            if (!string.IsNullOrWhiteSpace(drug))
            {
                drug = drug.Trim();
            }

            if (end.HasValue)
            {
                // The text before the date comes from the resource strings and becomes part of the
                // format template; ':d' shows the date with the current culture's short date
                // pattern.
                endTemplate = string.Format(Resources.Drug + " " + Resources.DiscontinuedMedication + ": {0:d}", end);
            }

            if (start.HasValue)
            {
                startTemplate = string.Format(Resources.MedicationStarted + ": {0:d}", start);
            }

            // Joined with ', ' in the order drug, end note, start note, leaving out any piece that
            // is null or blank.
            return string.Join(", ", new string[] { drug, endTemplate, startTemplate }.Where(x => !string.IsNullOrWhiteSpace(x)));
        }

        public static string FormatBillingCertificates(IEnumerable<BillingCertificate> certificates)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<int, List<BillingCertificate>> quarters = new Dictionary<int, List<BillingCertificate>>();
            // Certificates without a ValidFrom date are left out entirely.
            foreach (BillingCertificate c in certificates.Where(x => x.ValidFrom.HasValue))
            {
                // Packs year and quarter into one key: valid from a day in quarter 3 of year 2000
                // gives 2000 * 10 + 3 = 20003; with a one-digit quarter, ordering by key orders by
                // year and then by quarter.
                int quarter = c.ValidFrom.Value.Year * 10 + Tools.Globalization.GetQuarterOfYear(c.ValidFrom.Value);
                if (!quarters.ContainsKey(quarter))
                {
                    quarters.Add(quarter, new List<BillingCertificate>());
                }

                quarters[quarter].Add(c);
            }

            foreach (var kvp in quarters.OrderBy(x => x.Key))
            {
                // Unpacks the key: 20003 % 10 = 3 and 20003 / 10 = 2000 give 'Q3/2000'.
                string quarterDescription = string.Format("Q{0}/{1}", kvp.Key % 10, kvp.Key / 10);
                // Codes are grouped in order of first appearance, and a code that occurs more than
                // once carries its count, so codes A, A, B give 'A(2), B'.
                var codes = kvp.Value.GroupBy(x => x.Code).Select(group =>
                    {
                        int count = group.Count();
                        if (count > 1)
                        {
                            return string.Format("{0}({1})", group.Key, count);
                        }
                        else
                        {
                            return group.Key;
                        }
                    }).ToArray();

                // Quarters after the first are separated by ' - ', giving for example 'Q1/2000:
                // A(2), B - Q2/2000: C'; with no dated certificates the result is an empty string.
                if (sb.Length > 0)
                {
                    sb.Append(" - ");
                }

                sb.Append(string.Format("{0}: {1}", quarterDescription, string.Join(", ", codes)));
            }

            return sb.ToString();
        }
    }
}
