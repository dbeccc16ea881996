/*
 * Runs EServiceProxy calls against RecordingConnection, which keeps every sent command as a parsed
 * JObject and answers with a fixed envelope. Each proxy test then checks the Method, Execmode and
 * PARAMETER object of the one command sent. The answer goes back through the normal response path,
 * so GetPatientFile also checks that its payload arrives. The connection tests instead call
 * EServiceConnection's non-public GetBaseUrl through reflection to see which server a connection
 * string leads to.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using EServiceProxy;
using Newtonsoft.Json.Linq;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using Xunit;
using PatientApi = EServiceProxy.EServiceProxy;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.Core
{
    /// <summary>
    /// EServiceProxy: the command JSON (protocol.md 1.9, 2.1) it hands to the connection.
    /// </summary>
    public class EServiceProxyTests
    {
        /// <summary>
        /// The test's own connection: records each command and answers a fixed envelope.
        /// </summary>
        private class RecordingConnection : IServiceConnection
        {
            /// <summary>
            /// Commands in send order; each test expects exactly one.
            /// </summary>
            public readonly List<JObject> Commands = new List<JObject>();
            /// <summary>
            /// The default answer is a success with an empty DATA object. A test that needs a
            /// payload sets its own answer before the call.
            /// </summary>
            public string Answer = "{\"ErrorCode\":200,\"DATA\":{}}";
            public TimeZoneInfo ServerTimeZone { get; set; } = TimeZoneInfo.Local;
            public DateTimeHandling OutgoingDateTimeHandling { get; set; }
            public string ConnectionString { get; set; }
            public void OpenSession() { }
            public void ResetSession() { }

            /// <summary>
            /// Parsing the sent string fails the test if the proxy sends invalid JSON. The reply is
            /// parsed fresh on each call.
            /// </summary>
            public JObject SendCommand(string data)
            {
                Commands.Add(JObject.Parse(data));
                return JObject.Parse(Answer);
            }
        }

        /// <summary>
        /// Shared by all tests. The password holds a non-ASCII letter, to check it is sent
        /// unchanged.
        /// </summary>
        private static readonly ServiceCredentials Credentials = new ServiceCredentials { User = "anna", Password = "pässwort", DeviceId = "dev1" };

        /// <summary>
        /// The options map to three parameters: the important-data flag to a bool, the attachment
        /// flags to Full, Headers or None, and the attributes flag to a bool. With no flag set, the
        /// parameters are false, None and false.
        /// </summary>
        [Theory]
        [InlineData(PatientFileOptions.PatientFileEntries | PatientFileOptions.ImportantData | PatientFileOptions.AttachmentsComplete | PatientFileOptions.Attributes, true, "Full", true)]
        [InlineData(PatientFileOptions.AttachmentHeaders, false, "Headers", false)]
        [InlineData(PatientFileOptions.None, false, "None", false)]
        public void GetPatientFile_SendsCredentialsDatesAndOptions(PatientFileOptions options, bool importantData, string attachments, bool attributes)
        {
            var connection = new RecordingConnection { Answer = "{\"ErrorCode\":200,\"DATA\":{\"PATIENTFILE\":[{\"ID\":5,\"CREATED\":\"2016-05-04T10:00:00\",\"EFFECTIVEDATE\":\"2016-05-04\"}]}}" };

            var response = new PatientApi().GetPatientFile(connection, Credentials, 1, 3, 42,
                new DateTime(2016, 5, 4, 0, 0, 0), new DateTime(2016, 5, 10, 23, 59, 0), options);

            var command = Assert.Single(connection.Commands);
            Assert.Equal("PatientFile", (string)command["Method"]);
            Assert.Equal("GET", (string)command["Execmode"]);
            var p = (JObject)command["PARAMETER"];
            Assert.Equal("anna", (string)p["Username"]);
            Assert.Equal("pässwort", (string)p["Password"]);
            Assert.Equal("dev1", (string)p["DeviceId"]);
            Assert.Equal(1L, (long)p["PracticeId"]);
            Assert.Equal(3L, (long)p["ConfigurationId"]);
            Assert.Equal(42L, (long)p["PatientId"]);
            Assert.Equal(JTokenType.String, p["Datefrom"].Type);
            // Dates go out as strings of year, month and day digits. The end's time, a minute
            // before midnight, is dropped.
            Assert.Equal("20160504", (string)p["Datefrom"]);
            Assert.Equal("20160510", (string)p["Dateto"]);
            Assert.Equal(importantData, (bool)p["ImportantData"]);
            Assert.Equal(attachments, (string)p["Attachments"]);
            Assert.Equal(attributes, (bool)p["Attributes"]);
            // The entry in the answer is converted, so the response path works as well.
            Assert.Equal(5, Assert.Single(response.PatientFileEntries).Id);
        }

        [Fact]
        public void GetWaitingLists_SendsNullConfigurationAndDayRange()
        {
            var connection = new RecordingConnection();

            // The start is an evening and the end a midnight; each must keep its own calendar day
            // in the command.
            new PatientApi().GetWaitingLists(connection, Credentials, 7, null, new DateTime(2016, 12, 31, 18, 0, 0), new DateTime(2017, 1, 1));

            var command = Assert.Single(connection.Commands);
            Assert.Equal("WaitingLists", (string)command["Method"]);
            Assert.Equal("GET", (string)command["Execmode"]);
            var p = (JObject)command["PARAMETER"];
            // Exactly these seven keys are sent, including one whose value is null.
            Assert.Equal(new SortedSet<string> { "Username", "Password", "DeviceId", "PracticeId", "ConfigurationId", "Datefrom", "Dateto" },
                new SortedSet<string>(((IDictionary<string, JToken>)p).Keys));
            Assert.Equal("anna", (string)p["Username"]);
            Assert.Equal(7L, (long)p["PracticeId"]);
            // A null configuration is sent as JSON null rather than left out.
            Assert.Equal(JTokenType.Null, p["ConfigurationId"].Type);
            Assert.Equal("20161231", (string)p["Datefrom"]);
            Assert.Equal("20170101", (string)p["Dateto"]);
        }

        /// <summary>
        /// A server given in the connection string is used as is, host and port. When it is missing
        /// or empty, the server follows from the life id.
        /// </summary>
        [Theory]
        [InlineData("lifeid=9412345", "test.service.example")]
        [InlineData("server=;lifeid=7012345", "de.service.example")]
        [InlineData("server=127.0.0.1:8443;lifeid=9212345", "127.0.0.1:8443")]
        public void Connection_WithoutServerUsesTheServerOfItsLifeId(string connectionString, string server)
        {
            var connection = new EServiceConnection { ConnectionString = connectionString };

            // GetBaseUrl is non-public, so it is reached through reflection. It joins https, the
            // server and the service path.
            var url = typeof(EServiceConnection).GetMethod("GetBaseUrl", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(connection, new object[] { "Security/ParticipantService" });

            Assert.Equal("https://" + server + "/Security/ParticipantService", url);
        }

        [Fact]
        public void Activate_SendsDeviceAndModulesWithoutCredentials()
        {
            var connection = new RecordingConnection();

            // The module ids are joined with a comma, and no credentials are passed to this call.
            new PatientApi().Activate(connection, "dev1", "Pixel", new[] { "92", "97" });

            var command = Assert.Single(connection.Commands);
            Assert.Equal("Activation", (string)command["Method"]);
            var p = (JObject)command["PARAMETER"];
            Assert.Equal("dev1", (string)p["DeviceId"]);
            Assert.Equal("Pixel", (string)p["DeviceName"]);
            Assert.Equal("92,97", (string)p["ModuleId"]);
            // The Username and Password keys are absent, so the indexer returns null for them.
            Assert.Null(p["Username"]);
            Assert.Null(p["Password"]);
        }
    }
}
