/*
 * Feeds JSON envelopes to Converter and to the model's Json.NET mappings, then checks the model
 * objects that come out. Ok wraps a data object in a success envelope, and each converter reads
 * the DATA object of that envelope into its response. The error cases check that a faulted
 * envelope gives a failed ResponseInfo and no payload. Other checks cover how empty strings,
 * nulls, missing keys and letter codes are read into nullable values, enums and byte arrays.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Json;
using Xunit;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.Core
{
    /// <summary>
    /// Converter: the inner envelopes the eService answers (protocol.md 1.10 / 2.x) turned into the model.
    /// </summary>
    public class ConverterTests
    {
        /// <summary>
        /// The data text is spliced into DATA as raw JSON, so it must itself be valid JSON. The
        /// envelope always reports success with code 200.
        /// </summary>
        private static JObject Ok(string data)
        {
            return JObject.Parse("{\"IsFaulted\":false,\"ErrorCode\":200,\"Error\":null,\"DATA\":" + data + "}");
        }

        [Fact]
        public void AppointmentListItems_AreReadFromTheDataObject()
        {
            // The second item has an empty patient id, a numeric sex code and a null appointment,
            // to check how each of these is read.
            var response = Converter.JsonToAppointmentListItemsResponse(Ok(@"{""APPOINTMENTLISTITEMS"":[
                {""ID"":11,""PATIENTID"":42,""SEX"":""F"",""APPOINTMENT"":""2016-05-04T09:30:00"",""DATEOFBIRTH"":""1970-02-03"",
                 ""SURNAME"":""Meier"",""FORENAME"":""Anna"",""COMMENT"":""Kontrolle""},
                {""ID"":12,""PATIENTID"":"""",""SEX"":""1"",""APPOINTMENT"":null,""SURNAME"":""Termin ohne Patient""}]}"),
                TimeZoneInfo.Local);

            Assert.False(response.ResponseInfo.Failed);
            var items = response.AppointmentListItems;
            Assert.Equal(2, items.Length);
            Assert.Equal(11, items[0].Id);
            Assert.Equal(42L, items[0].PatientId);
            Assert.Equal(Sex.Female, items[0].Sex);
            Assert.Equal(new DateTime(2016, 5, 4, 9, 30, 0), items[0].Appointment);
            Assert.Equal(new DateTime(1970, 2, 3), items[0].DateOfBirth);
            Assert.Equal("Anna", items[0].Forename);
            Assert.Equal("Meier", items[0].Surname);
            Assert.Equal("Kontrolle", items[0].Comment);
            // An empty patient id becomes null rather than zero, and a null appointment stays
            // null. The code 1 reads as male, just as F reads as female.
            Assert.Null(items[1].PatientId);
            Assert.Null(items[1].Appointment);
            Assert.Equal(Sex.Male, items[1].Sex);
        }

        [Fact]
        public void Patient_WithAddressesPhoneNumbersAndEMails()
        {
            var response = Converter.JsonToPatientInfoResponse(Ok(@"{""PATIENT"":{
                ""ID"":42,""ENTITYID"":4200,""FORENAME"":""Anna"",""SURNAME"":""Meier"",""TITLE"":""Dr."",""SEX"":""F"",
                ""DATEOFBIRTH"":""1970-02-03T00:00:00"",""INSURANCECOMPANY"":""AOK"",""INSURANCENR"":""A123456789"",""READMODEIC"":""EGK"",
                ""ADDRESSES"":[{""ID"":1,""STREET"":""Hauptstraße"",""NUMBER"":""5"",""ZIPCODE"":""10115"",""CITY"":""Berlin"",""COUNTRY"":""DE"",""ORDERNR"":1}],
                ""PHONENUMBERS"":[{""ID"":2,""TYPE"":""p"",""COUNTRYCODE"":""+49"",""AREACODE"":""30"",""CODE"":""123456"",""DESCRIPTION"":""privat""},
                                  {""ID"":3,""TYPE"":""C"",""CODE"":""0171 999""},{""ID"":4,""TYPE"":""f"",""CODE"":""654321""}],
                ""EMAILADDRESSES"":[{""ID"":5,""ADDRESS"":""anna@example.org"",""ORDERNR"":null}]}}"), TimeZoneInfo.Local);

            var p = response.Patient;
            Assert.Equal(42, p.Id);
            Assert.Equal(4200, p.EntityId);
            Assert.Equal("Dr.", p.Title);
            Assert.Equal(Sex.Female, p.Sex);
            Assert.Equal(new DateTime(1970, 2, 3), p.DateOfBirth);
            Assert.Equal("A123456789", p.InsuranceNr);
            Assert.Equal(InsuranceCardReadMode.EGK, p.ReadModeInsuranceCard);
            var address = Assert.Single(p.Addresses);
            // A numeric ORDERNR is read into a nullable long.
            Assert.Equal(("Hauptstraße", "5", "10115", "Berlin", 1L), (address.Street, address.Number, address.ZipCode, address.City, address.OrderNr.Value));
            // Type letters in either case map to the enum, in input order: p to phone, C to
            // cellphone, f to fax.
            Assert.Equal(new[] { PhoneNumberType.Phone, PhoneNumberType.Cellphone, PhoneNumberType.Fax }, p.PhoneNumbers.Select(x => x.Type));
            // Only the first number carries country code, area code and description; the others
            // give just type and code.
            Assert.Equal(("+49", "30", "123456", "privat"), (p.PhoneNumbers[0].CountryCode, p.PhoneNumbers[0].AreaCode, p.PhoneNumbers[0].Code, p.PhoneNumbers[0].Description));
            var mail = Assert.Single(p.EMailAddresses);
            Assert.Equal("anna@example.org", mail.Address);
            // A null ORDERNR stays null.
            Assert.Null(mail.OrderNr);
        }

        [Fact]
        public void PatientFile_WithAttachmentImportantDataAndLongTermMedication()
        {
            var response = Converter.JsonToPatientFileResponse(Ok(@"{
                ""PATIENTFILE"":[{""ID"":100,""PATIENTID"":42,""PRACTICEID"":1,""PHYSICIANID"":7,""PHYSICIAN"":""Dr. Huber"",""AUTHORID"":"""",
                    ""CREATED"":""2016-05-04T10:15:00"",""EFFECTIVEDATE"":""2016-05-04T00:00:00"",""CONFIDENTIAL"":""T"",""TYPE"":""B"",""TYPEINTERNAL"":""BEF"",
                    ""TEXT"":""Foto der Wunde"",""BILLINGCERTIFICATEID"":9,""ORDERNR"":3,""TYPENAME"":""Befund"",""MEDICALSPECIALITYCODE"":""ALL"",
                    ""ATTACHMENTS"":[{""HEADER"":{""CONTENTTYPE"":""image/jpeg"",""NAME"":""wunde.jpg""},""BODY"":{""LENGTH"":3,""DATA"":""AQID""}}],
                    ""ATTRIBUTES"":{""DELETABLE"":true,""EDITABLE"":""0""}}],
                ""IMPORTANTDATA"":[{""ID"":200,""PATIENTID"":42,""PRACTICEID"":1,""CREATED"":""2015-01-01T08:00:00"",""EFFECTIVEDATE"":""2015-01-01"",
                    ""TYPE"":""CAVE"",""TEXT"":""Penicillin-Allergie""}],
                ""LONGTERMMEDICATION"":[{""ID"":300,""PATIENTID"":42,""PZN"":""01234567"",""DRUG"":""Ramipril 5mg"",
                    ""MEDICATIONSTART"":""2014-03-01T00:00:00"",""MEDICATIONEND"":"""",""REASON"":""Hypertonie""}]}"), TimeZoneInfo.Local);

            var entry = Assert.Single(response.PatientFileEntries);
            Assert.Equal(100, entry.Id);
            Assert.Equal(7L, entry.PhysicianId);
            // PHYSICIANID fills both the physician id and the practitioner id.
            Assert.Equal(7L, entry.PractitionerId);
            // The empty AUTHORID reads as null.
            Assert.Null(entry.AuthorId);
            Assert.Equal(new DateTime(2016, 5, 4, 10, 15, 0), entry.Created);
            Assert.Equal(new DateTime(2016, 5, 4), entry.EffectiveDate);
            // CONFIDENTIAL given as the letter T reads as true.
            Assert.True(entry.Confidential);
            Assert.Equal(9L, entry.BillingCertificateId);
            // MEDICALSPECIALITYCODE maps to MedicalSpeciality, and CONTENTTYPE maps to the
            // header's MimeType.
            Assert.Equal("ALL", entry.MedicalSpeciality);
            var attachment = Assert.Single(entry.Attachments);
            Assert.Equal("image/jpeg", attachment.Header.MimeType);
            Assert.Equal("wunde.jpg", attachment.Header.Name);
            Assert.Equal(3, attachment.Body.Length);
            // The body's DATA text is read into the bytes of BinaryData, which here number three,
            // as LENGTH says.
            Assert.Equal(new byte[] { 1, 2, 3 }, attachment.Body.BinaryData);
            Assert.True(entry.Attributes.Deletable);
            // DELETABLE given as a JSON true and EDITABLE given as the string 0 are both read into
            // bools.
            Assert.False(entry.Attributes.Editable);

            var important = Assert.Single(response.ImportantData);
            Assert.Equal("Penicillin-Allergie", important.Text);
            // An item without ATTRIBUTES gets null, not an empty attributes object.
            Assert.Null(important.Attributes);
            var medication = Assert.Single(response.LongTermMedications);
            Assert.Equal(("01234567", "Ramipril 5mg", "Hypertonie"), (medication.PZN, medication.Drug, medication.Reason));
            Assert.Equal(new DateTime(2014, 3, 1), medication.MedicationStart);
            // An empty MEDICATIONEND reads as null, like the empty ids above.
            Assert.Null(medication.MedicationEnd);
        }

        [Fact]
        public void StatisticModel_IsFilledFromItsJsonMapping()
        {
            // The statistic types are read straight by JsonConvert, so this checks their
            // upper-case JSON names and not Converter.
            var info = JsonConvert.DeserializeObject<StatisticInfo>(@"{""ID"":""termine"",""NAME"":""Termine je Liste"",
                ""FILTER"":{""DATE_RANGES"":[{""ID"":""zeitraum"",""LABEL"":""Zeitraum"",""MIN_VALUE"":null,""MAX_VALUE"":null}],
                    ""DROPDOWNS"":[{""ID"":""liste"",""LABEL"":""Liste"",""VALUES"":[{""DISPLAY"":""Sprechstunde"",""VALUE"":""1""}]}],
                    ""CUSTOM_RANGES"":[{""ID"":""alter"",""LABEL"":""Alter"",""LEFT_LABEL"":""von"",""LEFT_VALUES"":[],""RIGHT_LABEL"":""bis"",""RIGHT_VALUES"":[]}]},
                ""OPTIONS"":{""TOGGLES"":[{""ID"":""gesamt"",""LABEL"":""Gesamt""}],""DROPDOWNS"":null}}");
            var settings = JsonConvert.DeserializeObject<StatisticSettings>(@"{""ID"":""termine"",
                ""FILTER"":{""DATE_RANGES"":[{""ID"":""zeitraum"",""FROM"":""2026-12-04T00:00:00"",""TO"":null}],""DROPDOWNS"":[{""ID"":""liste"",""VALUE"":""1""}],
                    ""CUSTOM_RANGES"":[{""ID"":""alter"",""LEFT_VALUE"":""0"",""RIGHT_VALUE"":""18""}]},
                ""OPTIONS"":{""TOGGLES"":[{""ID"":""gesamt"",""VALUE"":true}],""DROPDOWNS"":[{""ID"":""gruppe"",""VALUE"":""arzt""}]}}");
            var written = new StatisticData { Id = "termine" };
            written.Presenter.AddTablePresenter("table");
            written.Presenter.AddChartPresenter("chart");
            // StatisticData and TableCollection are written to a JObject and read back, so the
            // presenters and the table must survive a round trip through their own mapping.
            var data = JObject.FromObject(written).ToObject<StatisticData>();
            var tables = new TableCollection();
            tables.AddTable(new Table { PresenterId = "table", Columns = new TableColumn[0], Rows = new TableRow[0] });
            tables = JObject.FromObject(tables).ToObject<TableCollection>();

            Assert.Equal(("zeitraum", "Sprechstunde", "von"), (info.Filter.DateRanges.Single().Id, info.Filter.Dropdowns.Single().Values.Single().Display, info.Filter.CustomRanges.Single().LeftLabel));
            Assert.Equal("gesamt", info.Options.Toggles.Single().Id);
            // DROPDOWNS given as null in the options reads as an empty collection, not null.
            Assert.Empty(info.Options.Dropdowns);
            Assert.Equal(new DateTime(2026, 12, 4), settings.Filter.DateRanges.Single().From);
            Assert.Equal(("1", "18"), (settings.Filter.Dropdowns.Single().Value, settings.Filter.CustomRanges.Single().RightValue));
            Assert.True(settings.Options.Toggles.Single().Value);
            Assert.Equal("arzt", settings.Options.Dropdowns.Single().Value);
            Assert.Equal(("table", "chart"), (data.Presenter.TablePresenter.Single().Id, data.Presenter.ChartPresenter.Single().Id));
            Assert.Equal("table", tables.Tables.Single().PresenterId);
        }

        [Fact]
        public void Benefit_WithoutTheInvalidFlag()
        {
            var json = JObject.FromObject(new Benefit { Id = 8001, F5001 = "03000" });
            // An INVALID key with a null value is added to the written JSON, and reading must
            // still keep the id and the code.
            json["INVALID"] = JValue.CreateNull();

            var benefit = json.ToObject<Benefit>();

            Assert.Equal((8001L, "03000"), (benefit.Id, benefit.F5001));
        }

        /// <summary>
        /// Every case is a faulted envelope: a numeric 401, an unknown code 450 given as a string,
        /// no code at all but a DATA object, a 500 without InternalMessage, and a 500 whose
        /// InternalMessage is an object. The unknown and missing codes are expected to read as Bad
        /// Request.
        /// </summary>
        [Theory]
        [InlineData(@"{""IsFaulted"":true,""ErrorCode"":401,""Error"":{""InternalMessage"":""wrong password"",""UserMessage"":""Anmeldung fehlgeschlagen""},""DATA"":null}", ErrorCode.E401_Unauthorized)]
        [InlineData(@"{""IsFaulted"":true,""ErrorCode"":""450"",""Error"":{""InternalMessage"":null,""UserMessage"":""Anmeldung fehlgeschlagen""}}", ErrorCode.E400_Bad_Request)]
        [InlineData(@"{""IsFaulted"":true,""Error"":{""InternalMessage"":""x"",""UserMessage"":""Anmeldung fehlgeschlagen""},""DATA"":{""APPOINTMENTLISTS"":[{""ID"":1}]}}", ErrorCode.E400_Bad_Request)]
        [InlineData(@"{""IsFaulted"":true,""ErrorCode"":500,""Error"":{""UserMessage"":""Anmeldung fehlgeschlagen""}}", ErrorCode.E500_Internal_Server_Error)]
        [InlineData(@"{""IsFaulted"":true,""ErrorCode"":500,""Error"":{""InternalMessage"":{""Code"":7},""UserMessage"":""Anmeldung fehlgeschlagen""}}", ErrorCode.E500_Internal_Server_Error)]
        public void ErrorEnvelope_GivesFailedResponseWithoutPayload(string json, ErrorCode expected)
        {
            var response = Converter.JsonToAppointmentListsResponse(JObject.Parse(json));

            Assert.True(response.ResponseInfo.Failed);
            Assert.Equal(expected, response.ResponseInfo.ErrorCode);
            Assert.Equal("Anmeldung fehlgeschlagen", response.ResponseInfo.Error.UserMessage);
            // A faulted envelope gives no AppointmentLists, even when its DATA holds lists.
            Assert.Null(response.AppointmentLists);
        }

        [Fact]
        public void DataWithoutPatientOrImage_GivesResponseWithoutThem()
        {
            // A null PATIENT is not an error: the response succeeds without a patient.
            var patient = Converter.JsonToPatientInfoResponse(Ok(@"{""PATIENT"":null}"), TimeZoneInfo.Local);
            Assert.False(patient.ResponseInfo.Failed);
            Assert.Null(patient.Patient);

            // A null or missing image key gives a null image, while EMPLOYEEIMAGE text is read
            // into bytes.
            Assert.Null(Converter.JsonToPatientImageResponse(Ok(@"{""PATIENTIMAGE"":null}")).Image);
            Assert.Null(Converter.JsonToPatientImageResponse(Ok(@"{}")).Image);
            Assert.Null(Converter.JsonToUserImageResponse(Ok(@"{}")).Image);
            Assert.Equal(new byte[] { 1, 2, 3 }, Converter.JsonToUserImageResponse(Ok(@"{""EMPLOYEEIMAGE"":""AQID""}")).Image);
        }

        [Fact]
        public void ReadObject_ConvertsTheTokenToTheTypeAsked()
        {
            // Plain values convert to the type asked for.
            Assert.Equal(42, Response.ReadObject<int>((JToken)new JValue(42)));
            Assert.Equal("Meier", Response.ReadObject<string>((JToken)new JValue("Meier")));
            var data = JObject.Parse(@"{""ID"":1}");
            // Asking for the token's own type returns the same instance. Asking for JArray from an
            // object gives null instead of throwing.
            Assert.Same(data, Response.ReadObject<JObject>(data));
            Assert.Null(Response.ReadObject<JArray>(data));
        }
    }
}
