/*
 * Drives the client view models and proxy against the shared EService fixture, the way the app
 * does after its login screen. Session authenticates through LoginViewModel, picks an
 * establishment and configuration, and copies the loaded file types into the context. Every view
 * model it initializes then shares that one connection, proxy and context. Await turns each
 * event-completed operation into a blocking call, so the steps run strictly in order. The tests
 * check a patient's details, certificates and file entries, and the benefits of the current
 * quarter.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EServiceProxy;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Tools;
using VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using Xunit;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.Service
{
    /// <summary>
    /// A session as the app has it after the login screen: the sample user logged in through LoginViewModel, the main
    /// establishment and the standard configuration chosen and its file types loaded.
    /// </summary>
    internal sealed class Session
    {
        /// <summary>
        /// Must be among the establishments returned by authentication; First throws otherwise and
        /// the session cannot be built.
        /// </summary>
        public const long Establishment = 10;
        public const long Configuration = 1;

        /// <summary>
        /// The steps must run in this order: the establishment list exists only after Authenticate,
        /// and LoadConfiguration uses the selected establishment and configuration id.
        /// </summary>
        public Session(EServiceFixture fixture)
        {
            Connection = fixture.Connect();
            Proxy = new EServiceProxy.EServiceProxy();
            Context = fixture.CreateContext();

            var login = new LoginViewModel();
            login.Initialize(Connection, Proxy, Context);
            // Await subscribes before it starts the operation, so a completion raised
            // synchronously inside Authenticate is still caught.
            Assert.False(Await(h => login.AuthenticationCompleted += h, login.Authenticate).Failed);
            login.SelectedEstablishment = login.Establishments.First(x => x.Id == Establishment);
            login.ConfigurationId = Configuration;
            var configuration = Await(h => login.LoadConfigurationCompleted += h, login.LoadConfiguration);
            Assert.False(configuration.Failed);
            // The cast assumes the configuration load answers with a PatientFileTypesResponse; any
            // other response type ends the test with InvalidCastException.
            Context.PatientFileTypes = ((PatientFileTypesResponse)configuration.Response).PatientFileTypes;
        }

        public EServiceConnection Connection { get; }
        public EServiceProxy.EServiceProxy Proxy { get; }
        public TestApplicationContext Context { get; }

        /// <summary>
        /// Returns the same instance so that construction, initialization and assignment fit in one
        /// expression.
        /// </summary>
        public T Init<T>(T viewModel) where T : ViewModelBase
        {
            viewModel.Initialize(Connection, Proxy, Context);
            return viewModel;
        }

        /// <summary>The patient opened in the details, as PatientDetailFragment loads it.</summary>
        public PatientDetailsViewModel OpenPatient(long patientId)
        {
            var details = Init(new PatientDetailsViewModel());
            // Period and NextPatientId must be set before LoadPatient, and the file is loaded only
            // after the patient.
            details.Period = Period.ThreeMonth;
            details.NextPatientId = patientId;
            Assert.False(Await(h => details.LoadPatientCompleted += h, details.LoadPatient).Failed);
            Assert.False(Await(h => details.LoadPatientFileCompleted += h, details.LoadPatientFile).Failed);
            return details;
        }

        /// <summary>Starts an operation and waits for the Completed event it raises.</summary>
        public static AsyncOperationEventArgs Await(Action<EventHandler<AsyncOperationEventArgs>> subscribe, Action start)
        {
            // TrySetResult keeps the first completion and ignores any later raise of the event;
            // asynchronous continuations keep the waiting code off the thread that raises it.
            var completed = new TaskCompletionSource<AsyncOperationEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
            subscribe((sender, e) => completed.TrySetResult(e));
            start();
            // Wait returns false once 30 seconds pass, and this assert then fails; afterwards
            // Result no longer blocks.
            Assert.True(completed.Task.Wait(TimeSpan.FromSeconds(30)), "The operation did not complete.");
            return completed.Task.Result;
        }
    }

    /// <summary>
    /// xUnit runs the classes of one collection one after another, sharing the fixture instance
    /// passed to the constructor.
    /// </summary>
    [Collection("EService")]
    public class PatientTests
    {
        private readonly EServiceFixture fixture;
        public PatientTests(EServiceFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void PatientDetailsShowContactCertificatesAndMedicalData()
        {
            var session = new Session(fixture);
            var details = session.OpenPatient(1001);

            var patient = details.Patient;
            Assert.Equal("Mustermann", patient.Surname);
            // Same reference: loading the details stores the very patient object in the context
            // rather than a copy.
            Assert.Same(patient, session.Context.CurrentPatient.Patient);
            Assert.Equal(new[] { "1234567", "9876543" }, patient.PhoneNumbers.Select(x => x.Code));
            Assert.Equal("erika.mustermann@example.org", patient.EMailAddresses.Single().Address);
            // the certificates valid in the three months shown
            var quarterStart = new DateTime(DateTime.Today.Year, (DateTime.Today.Month - 1) / 3 * 3 + 1, 1);
            Assert.Contains(patient.BillingCertificates, x => x.Id == 5001 && x.BillingCertificateType == BillingCertificateType.Original && x.ValidFrom == quarterStart);
            Assert.Contains(patient.BillingCertificates, x => x.Id == 5002 && x.BillingCertificateType == BillingCertificateType.Referral);

            // the file of the period, the important data and one entry for each long-term medication
            var entries = details.PatientFile.ToList();
            // The file, the medical data and the context's current file entries are one object, so
            // filtering one changes what the others show.
            Assert.Same(details.PatientFile, details.MedicalData);
            Assert.Same(details.PatientFile, session.Context.CurrentPatient.FileEntries);
            Assert.Contains(entries, x => x.Id == 90001 && x.TypeInternal == "A");
            Assert.Contains(entries, x => x.Id == 90006 && x.TypeInternal == "LAB");
            // Sorted by id, so the assertion does not depend on the order the service returns
            // entries in.
            Assert.Equal(new long[] { 90101, 90102, 90103 }, entries.Where(x => new[] { "DD", "ALL", "CAV" }.Contains(x.TypeInternal)).Select(x => x.Id).OrderBy(x => x));
            var medication = entries.Where(x => x.TypeInternal == "DM").ToList();
            Assert.Equal(2, medication.Count);
            // Every long-term medication entry has Id -1, so the test tells them apart by text,
            // not by id.
            Assert.All(medication, x => Assert.Equal(-1, x.Id));
            Assert.All(medication, x => Assert.Equal("Dauermedikation", x.TypeName));
            Assert.Contains(medication, x => x.Text.Contains("Metformin 1000 mg Filmtabletten") && x.EffectiveDate == new DateTime(2019, 5, 10));
        }

        [Fact]
        public void BenefitsOfTheQuarter()
        {
            var session = new Session(fixture);
            DateTime start, end;
            var now = session.Context.Now;
            // The quarter comes from the context's Now, while the checks on 8101 and 8002 use
            // DateTime.Today.
            Globalization.GetBeginAndEndOfQuarterOfYear(Globalization.GetQuarterOfYear(now), now.Year, out start, out end);

            // Calls the proxy directly, without a view model, for the practice selected in the
            // context.
            var response = session.Proxy.GetBenefits(session.Connection, session.Context.GetServiceCredentials(), session.Context.SelectedPractice.Id, start, end);

            Assert.False(response.ResponseInfo.Failed);
            // Value throws if a benefit has no F5000 date, which also fails the test.
            Assert.All(response.Benefits, x => Assert.InRange(x.F5000.Value, start, end));
            var ids = response.Benefits.Select(x => x.Id).ToList();
            Assert.Contains(8001L, ids);
            Assert.Contains(8003L, ids);
            // 8101 is expected only if today minus 14 days still lies in the quarter; on the fifth
            // day of a quarter the date falls in the previous one, so 8101 must be absent.
            Assert.Equal(DateTime.Today.AddDays(-14) >= start, ids.Contains(8101L));
            var chronic = response.Benefits.Single(x => x.Id == 8002);
            Assert.Equal("03220", chronic.F5001);
            Assert.Equal("1", chronic.F5005);
            Assert.Equal(5001, chronic.BillingCertificateId);
            Assert.Equal(DateTime.Today, chronic.F5000);
        }
    }
}
