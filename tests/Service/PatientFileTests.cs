/*
 * Drives the patient file and entry view models against the fixture's server. A Session opens a
 * patient and wires each model, and Session.Await starts an operation and returns the arguments of
 * its Completed event. The tests read one day of the file, delete and write entries, load text
 * modules and reopen a stored entry. WithoutSpecialities sits between a view model and the real
 * data service and strips the related physicians' specialities. The last test checks
 * PatientFileData on its own, without the server.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using Xunit;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.Service
{
    /// <summary>The eService's data service, handing the related physicians over without their specialities (null).</summary>
    public class WithoutSpecialities : DispatchProxy
    {
        /// <summary>
        /// Set after DispatchProxy.Create has built the instance and before the first call, since
        /// Invoke forwards every call to it.
        /// </summary>
        internal IDataService Service;

        protected override object Invoke(MethodInfo method, object[] args)
        {
            // Every interface call is forwarded by reflection, so an exception from the service
            // arrives wrapped in TargetInvocationException. Only an EmployeeRelationsResponse is
            // changed, and a null list in it counts as empty.
            var result = method.Invoke(Service, args);
            foreach (var physician in (result as EmployeeRelationsResponse)?.EmployeeRelations ?? new EmployeeInfo[0])
                physician.MedicalSpecialities = null;
            return result;
        }
    }

    [Collection("EService")]
    public class PatientFileTests
    {
        private readonly EServiceFixture fixture;
        public PatientFileTests(EServiceFixture fixture) { this.fixture = fixture; }

        /// <summary>The file of one day of the patient open in the details, as PatientFileActivity shows it.</summary>
        private static PatientFileViewModel OpenDay(Session session, DateTime day)
        {
            var file = session.Init(new PatientFileViewModel());
            // From and To on the same day load only that day's entries for the practice chosen at
            // login.
            file.From = day;
            file.To = day;
            file.PracticeId = session.Context.SelectedPractice.Id;
            Assert.False(Session.Await(h => file.PatientFileLoadingCompleted += h, file.LoadPatientFile).Failed);
            return file;
        }

        /// <summary>The entry screen for a new entry, as PatientFileEntryActivity opens it.</summary>
        private static PatientFileEntryViewModel NewEntry(Session session, string typeInternal)
        {
            var entry = session.Init(new PatientFileEntryViewModel());
            // Text modules are enabled before the entry is created.
            entry.TextModulesEnabled = true;
            AwaitDateLoads(entry, () => entry.CreateNewEntry(typeInternal, session.Context.Now));
            return entry;
        }

        /// <summary>Physicians and certificates are loaded for the date the entry gets.</summary>
        private static void AwaitDateLoads(PatientFileEntryViewModel entry, Action start)
        {
            AsyncOperationEventArgs physicians = null;
            // The outer Await attaches the certificates handler, then the inner one attaches the
            // physicians handler and calls start, so both handlers are in place before loading
            // begins.
            var certificates = Session.Await(h => entry.LoadBillingCertificatesCompleted += h,
                () => physicians = Session.Await(h => entry.LoadRelatedPhysiciansCompleted += h, start));
            Assert.False(physicians.Failed);
            Assert.False(certificates.Failed);
        }

        [Fact]
        public void PatientFileOfADay()
        {
            var session = new Session(fixture);
            session.OpenPatient(1001);

            var file = OpenDay(session, DateTime.Today);

            // newest first, with what the user may do with each entry
            Assert.Equal(new long[] { 90003, 90002, 90001, 90004 }, file.PatientFileEntries.Select(x => x.Id));
            var own = file.PatientFileEntries.First();
            Assert.Equal("Akute Bronchitis (J20.9 G)", own.Text);
            Assert.Equal("AOK", own.BillingCertificate);
            Assert.True(own.Attributes.Deletable && own.Attributes.Editable);
            // The last entry, 90004, was written by another user; DeleteAnEntry shows the server
            // refusing to delete it.
            Assert.False(file.PatientFileEntries.Last().Attributes.Deletable);
        }

        [Fact]
        public void DeleteAnEntry()
        {
            var session = new Session(fixture);
            session.OpenPatient(1002);
            var day = DateTime.Today.AddDays(-14);
            var file = OpenDay(session, day);

            // written by the user: deleted on the server and from the list
            file.SetSelection(90201);
            // The event's Result is the deleted id. The entry leaves the local list, and a fresh
            // load of the day finds none.
            var deleted = Session.Await(h => file.PatientFileEntryDeleteCompleted += h, file.DeleteSelectedEntry);
            Assert.False(deleted.Failed);
            Assert.Equal(90201L, deleted.Result);
            Assert.Empty(file.PatientFileEntries);
            Assert.Empty(OpenDay(session, day).PatientFileEntries);

            // written by someone else: refused, the entry stays
            session.OpenPatient(1001);
            file = OpenDay(session, DateTime.Today);
            file.SetSelection(90004);
            var refused = Session.Await(h => file.PatientFileEntryDeleteCompleted += h, file.DeleteSelectedEntry);
            Assert.True(refused.Failed);
            // The server answers 403 and the entry stays.
            Assert.Equal(ErrorCode.E403_Forbidden, refused.Response.ResponseInfo.ErrorCode);
            Assert.Contains(OpenDay(session, DateTime.Today).PatientFileEntries, x => x.Id == 90004);
        }

        [Fact]
        public void WriteAnEntryWithTheDocumentationLicence()
        {
            var session = new Session(fixture);
            session.OpenPatient(1004);
            var entry = NewEntry(session, "B");

            // Type B is shown as Befund. The loads preselect physician 1 with Allgemeinmedizin and
            // offer two billing certificates; 5302 is chosen, and the list later shows it by its
            // code NOTF.
            Assert.Equal("Befund", entry.TypeName);
            Assert.Equal(new[] { "Brandt", "Hartmann" }, entry.RelatedPhysicians.Select(x => x.Surname));
            Assert.Equal(1, entry.SelectedPhysician.Id);
            Assert.Equal("Allgemeinmedizin", entry.SelectedSpeciality.Name);
            Assert.Equal(new long[] { 5301, 5302 }, entry.BillingCertificates.Select(x => x.Id).OrderBy(x => x));
            entry.SelectedBillingCertificate = entry.BillingCertificates.Single(x => x.Id == 5302);
            entry.Text = "Platzwunde Stirn, versorgt.";

            // The Documentation module is activated just before Persist, since without it Persist
            // is refused, as the next test shows.
            session.Context.SetActivationState(ApplicationModule.Documentation, ActivationState.Activated);
            var persisted = Session.Await(h => entry.PersistCompleted += h, entry.Persist);

            Assert.False(persisted.Failed);
            Assert.False(entry.PersistRequired);
            // The response holds the single stored entry with its new positive id. A fresh load of
            // today lists it with the chosen physician, speciality and certificate and with the
            // session's establishment.
            var stored = ((PatientFileResponse)persisted.Response).PatientFileEntries.Single();
            Assert.True(stored.Id > 0);
            var listed = OpenDay(session, DateTime.Today).PatientFileEntries.Single(x => x.Id == stored.Id);
            Assert.Equal("Platzwunde Stirn, versorgt.", listed.Text);
            Assert.Equal(1004, listed.PatientId);
            Assert.Equal(1L, listed.PhysicianId);
            Assert.Equal(1L, listed.MedicalSpecialityId);
            Assert.Equal("NOTF", listed.BillingCertificate);
            Assert.Equal(Session.Establishment, listed.EstablishmentId);
        }

        [Fact]
        public void WritingAnEntryIsRefusedWithoutTheLicence()
        {
            var session = new Session(fixture);
            session.OpenPatient(1004);
            var entry = NewEntry(session, "TXT");
            entry.Text = "Ohne Lizenz.";
            Exception error = null;
            bool started = false;
            entry.Error += (sender, e) => error = e;
            entry.PersistStarted += (sender, e) => started = true;

            // Without the licence, Error already holds a SecurityException when Persist returns.
            // PersistStarted is never raised, PersistRequired stays true and the server stores
            // nothing.
            entry.Persist();

            Assert.IsType<SecurityException>(error);
            Assert.False(started);
            Assert.True(entry.PersistRequired);
            Assert.DoesNotContain(OpenDay(session, DateTime.Today).PatientFileEntries, x => x.Text == "Ohne Lizenz.");
        }

        [Fact]
        public void TextModulesForAType()
        {
            var session = new Session(fixture);
            session.OpenPatient(1004);
            var entry = NewEntry(session, "B");

            // After the load the context holds modules 1 to 8, and the entry offers six of them.
            Assert.False(Session.Await(h => entry.LoadTextModulesCompleted += h, entry.LoadTextModules).Failed);

            // the modules of the configuration for the documentation types; the entry's type and those of no type
            Assert.Equal(Enumerable.Range(1, 8).Select(x => (long)x), session.Context.TextModules.Select(x => x.Id).OrderBy(x => x));
            var forFindings = new[] { "beschwerden", "rr", "lunge", "seite", "ku", "zeitraum" };
            Assert.Equal(forFindings, entry.TextModules.Select(x => x.Code));
            // A TextModulesViewModel given the same TypeInternal offers the same six codes in the
            // same order.
            var picker = session.Init(new TextModulesViewModel());
            picker.TypeInternal = entry.TypeInternal;
            Assert.Equal(forFindings, picker.TextModules.Select(x => x.Code));
            // A module's text keeps its | marks.
            Assert.Equal("RR | mmHg, Puls | /min.", picker.TextModules.Single(x => x.Code == "rr").Text);
        }

        [Fact]
        public void AnOpenedEntryIsUnchangedUntilEdited()
        {
            var session = new Session(fixture);
            session.OpenPatient(1001);
            var stored = OpenDay(session, DateTime.Today).PatientFileEntries.Single(x => x.Id == 90002);
            var entry = session.Init(new PatientFileEntryViewModel());

            // SetCurrentEntry with a stored entry starts the same physician and certificate loads
            // as a new entry. Afterwards the selections match the stored physician 1, speciality 1
            // and certificate 5001, and PersistRequired stays false because loading counts as no
            // edit.
            AwaitDateLoads(entry, () => entry.SetCurrentEntry(stored));

            Assert.Equal((1L, 1L, 5001L), (entry.SelectedPhysician.Id, entry.SelectedSpeciality.Id, entry.SelectedBillingCertificate.Id));
            Assert.False(entry.PersistRequired);
        }

        [Fact]
        public void PhysiciansWithoutSpecialitiesAreOffered()
        {
            var session = new Session(fixture);
            session.OpenPatient(1004);
            // The proxy is created as IDataService and cast through object to reach its Service
            // field, which then wraps the session's proxy.
            var service = DispatchProxy.Create<IDataService, WithoutSpecialities>();
            ((WithoutSpecialities)(object)service).Service = session.Proxy;
            var entry = new PatientFileEntryViewModel();
            // The entry is initialized by hand with the wrapped service instead of through
            // session.Init.
            entry.Initialize(session.Connection, service, session.Context);

            AwaitDateLoads(entry, () => entry.CreateNewEntry("TXT", session.Context.Now));

            Assert.Equal(new[] { "Brandt", "Hartmann" }, entry.RelatedPhysicians.Select(x => x.Surname));
            // Physicians without specialities are still offered; the speciality list is empty, not
            // null.
            Assert.Empty(entry.MedicalSpecialities);
        }

        [Fact]
        public void YearsOfTheFileDataAfterClear()
        {
            var data = new PatientFileData();
            data.Add(new PatientFileEntry { EffectiveDate = new DateTime(2015, 1, 1) });
            data.Add(new PatientFileEntry { EffectiveDate = new DateTime(2024, 1, 1) });

            // Clear also resets the years, so the 2015 and 2024 entries no longer count and both
            // bounds become 2020.
            data.Clear();
            data.Add(new PatientFileEntry { EffectiveDate = new DateTime(2020, 3, 1) });

            Assert.Equal((2020, 2020), (data.MinYear, data.MaxYear));
        }
    }
}
