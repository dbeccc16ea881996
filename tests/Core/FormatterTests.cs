/*
 * Checks the texts Formatter builds for the screens. Each test that depends on culture first calls
 * German, which switches the current culture to de-DE. The phone number test skips that call and
 * runs in whatever culture the thread already has. Expected values are fixed strings, except in
 * FormatPerson, where the birth date is counted from today.
 */
using System;
using System.Globalization;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Formatting;
using Xunit;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.Core
{
    /// <summary>
    /// Formatter: the texts the screens show, in the app's German culture.
    /// </summary>
    public class FormatterTests
    {
        /// <summary>
        /// Sets CurrentCulture only and never restores it, so any later code on the same thread
        /// also formats dates the German way, as 04.05.2016.
        /// </summary>
        private static void German()
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        }

        [Theory]
        [InlineData(PersonFormat.Name, 0, "Dr. Anna Meier")]
        [InlineData(PersonFormat.NameAndAge, 0, "Anna Meier, 40 Jahre")]
        [InlineData(PersonFormat.NameAndAge, 1, "Anna Meier, 39 Jahre")]
        [InlineData(PersonFormat.Short, 0, "Dr. Meier, Anna, w, {0}, 40 Jahre")]
        public void FormatPerson(PersonFormat format, int birthdayInDays, string expected)
        {
            German();
            // Forty years back from today, moved by birthdayInDays: with 1 the fortieth birthday
            // is tomorrow, so the row expects 39 years instead of 40.
            var birth = DateTime.Today.AddYears(-40).AddDays(birthdayInDays);
            // The NameAndAge rows expect no title and so get null; the other formats get "Dr.".
            string title = format == PersonFormat.NameAndAge ? null : "Dr.";

            var text = Formatter.FormatPerson(format, "Anna", "Meier", "w", birth, title);

            // Only the Short row holds a {0} placeholder, filled with the birth date as
            // dd.MM.yyyy; for the other rows string.Format returns the expected text unchanged.
            Assert.Equal(string.Format(expected, birth.ToString("dd.MM.yyyy")), text);
        }

        [Theory]
        [InlineData(AddressFormat.Standard, "Hauptstraße", "5", null, "DE", "Hauptstraße 5, 10115 Berlin")]
        [InlineData(AddressFormat.Long, "Hauptstraße", null, null, "DE", "Hauptstraße, 10115 Berlin, DE")]
        [InlineData(AddressFormat.Standard, null, null, "1234", null, "Postfach 1234, 10115 Berlin")]
        public void FormatAddress(AddressFormat format, string street, string number, string poBox, string country, string expected)
        {
            German();
            // The arguments go as street, city, postal code, country, PO box and number. In the
            // rows a missing number is dropped, Long adds the country, and without a street the PO
            // box is shown as "Postfach".
            Assert.Equal(expected, Formatter.FormatAddress(format, street, "Berlin", "10115", country, poBox, number));
        }

        [Theory]
        [InlineData(DateTimeFormat.ShortTimeOfDay, "09:30")]
        [InlineData(DateTimeFormat.LongTimeOfDay, "09:30 Uhr")]
        [InlineData(DateTimeFormat.ShortDate, "04.05.2016")]
        [InlineData((DateTimeFormat)99, "04.05.2016 09:30")]
        public void FormatDateTime(DateTimeFormat format, string expected)
        {
            German();
            Assert.Equal(expected, Formatter.FormatDateTime(format, new DateTime(2016, 5, 4, 9, 30, 0)));
        }

        [Fact]
        public void FormatTimeSpan_ShortDate_JoinsFromAndTo()
        {
            German();
            Assert.Equal("04.05.2016 - 10.05.2016", Formatter.FormatTimeSpan(DateTimeFormat.ShortDate, new DateTime(2016, 5, 4), new DateTime(2016, 5, 10)));
        }

        [Theory]
        [InlineData("+49", "30", "123456", "+49 30 123456")]
        [InlineData(null, "030", "123456", "030 123456")]
        [InlineData(null, null, "123456", "123456")]
        public void FormatPhoneNumber(string countryCode, string areaCode, string code, string expected)
        {
            // The parts are passed in reverse of the parameter order: number, then area code, then
            // country code; the rows expect null parts left out together with their space.
            Assert.Equal(expected, Formatter.FormatPhoneNumber(PhoneNumberFormat.Standard, code, areaCode, countryCode));
        }

        [Theory]
        [InlineData(45, "45 Min.")]
        [InlineData(150, "2 Std.")]
        [InlineData(2 * 24 * 60, "2 Tage")]
        public void FormatMinutes(double minutes, string expected)
        {
            // The rows expect 150 minutes, two and a half hours, to show as "2 Std.", and 2880
            // minutes as "2 Tage".
            German();
            Assert.Equal(expected, Formatter.FormatMinutes(minutes));
        }

        [Theory]
        [InlineData(true, " Ramipril 5mg ", "Ramipril 5mg, Medikament abgesetzt: 30.06.2016, Medikation begonnen: 01.03.2014")]
        [InlineData(false, "Ramipril 5mg", "Ramipril 5mg, Medikation begonnen: 01.03.2014")]
        public void FormatLongTermMedication(bool ended, string drug, string expected)
        {
            German();
            // Only the first row gets an end date, and its drug name has outer spaces; its
            // expected text is trimmed and puts the end before the start.
            DateTime? end = ended ? new DateTime(2016, 6, 30) : (DateTime?)null;
            Assert.Equal(expected, Formatter.FormatLongTermMedication("01234567", drug, new DateTime(2014, 3, 1), end));
        }

        [Fact]
        public void FormatBillingCertificates_GroupsByQuarterAndYear()
        {
            var certificates = new[]
            {
                new BillingCertificate { Code = "A", ValidFrom = new DateTime(2017, 4, 3) },
                new BillingCertificate { Code = "A", ValidFrom = new DateTime(2016, 4, 1) },
                new BillingCertificate { Code = "B", ValidFrom = new DateTime(2016, 6, 30) },
                new BillingCertificate { Code = "A", ValidFrom = new DateTime(2016, 5, 2) },
                new BillingCertificate { Code = "C", ValidFrom = new DateTime(2017, 1, 10) },
                new BillingCertificate { Code = "X", ValidFrom = null },
            };

            // Trace: the A entries of 1 April and 2 May 2016 give A(2) in Q2/2016, next to B of 30
            // June. C of January 2017 gives Q1/2017 and A of April 2017 gives Q2/2017. The groups
            // come out in time order though the array is not, and X without ValidFrom is left out.
            Assert.Equal("Q2/2016: A(2), B - Q1/2017: C - Q2/2017: A", Formatter.FormatBillingCertificates(certificates));
        }
    }
}
