using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Formatting;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels
{
    /// <summary>
    /// Views details about a patient, aka "Patientenakte/Karteikarte"
    /// </summary>
    public class PatientDetailsViewModel : ViewModelBase
    {
        #region Events

        /// <summary>
        /// Event fired when LoadPatient has been called, e.g. can be used by the view for an busy indicator
        /// </summary>
        public event EventHandler LoadPatientStarted;

        /// <summary>
        /// Event fired when LoadPatient has been completed, e.g. can be used by the view for an busy indicator
        /// </summary>
        public event EventHandler<AsyncOperationEventArgs> LoadPatientCompleted;


        /// <summary>
        /// Event fired when LoadPatientFile has been called, e.g. can be used by the view for an busy indicator
        /// </summary>
        public event EventHandler LoadPatientFileStarted;

        /// <summary>
        /// Event fired when LoadPatientFile has been completed, e.g. can be used by the view for an busy indicator
        /// </summary>
        public event EventHandler<AsyncOperationEventArgs> LoadPatientFileCompleted;
        #endregion

        #region Observable Properties


        /// <summary>
        /// From and To are only set by the Period setter, as the date range for loading.
        /// </summary>
        private DateTime _from;
        public DateTime From { get { return this._from; } private set { this.SetProperty(ref this._from, value); } }

        private DateTime _to;
        public DateTime To { get { return this._to; } private set { this.SetProperty(ref this._to, value); } }

        /// <summary>
        /// Currently displayed patient, global used in views
        /// </summary>
        public IPatientData GlobalPatient { get { return this.Context.CurrentPatient; } }

        private PatientInfo _patient;
        /// <summary>
        /// Currently displayed patient
        /// </summary>
        public PatientInfo Patient { get { return this._patient; } private set { this.SetProperty(ref this._patient, value); } }

        private IEnumerable<PatientFileEntry> _medicalData;
        /// <summary>
        /// Set of patient file entries displayed in MedicalData.
        /// </summary>
        public IEnumerable<PatientFileEntry> MedicalData { get { return _medicalData; } private set { this.SetProperty(ref this._medicalData, value); } }

        private IEnumerable<PatientFileEntry> _patientFile;
        /// <summary>
        /// Set of patient file entries displayed in PatientFile.
        /// </summary>
        public IEnumerable<PatientFileEntry> PatientFile { get { return _patientFile; } private set { this.SetProperty(ref this._patientFile, value); } }

        private long _nextPatientId;
        /// <summary>
        /// Patient ID of next patient to be viewed in iteration
        /// </summary>
        public long NextPatientId { get { return _nextPatientId; } set { this.SetProperty(ref this._nextPatientId, value); } }

        private Period _period = Mobile.Common.UI.ViewModels.Period.ThreeMonth;
        /// <summary>
        /// Selected time period, e.g. 1, 3, 6 months, all
        /// </summary>
        public Period Period
        {
            get { return _period; }
            set
            {
                // The range is recomputed even when the value is unchanged, so setting the same
                // period again moves To forward to the current date.
                this.SetProperty(ref this._period, value);
                // Before Initialize there is no Context, so only the period is stored and From and
                // To stay at their defaults.
                if (this.Context != null)
                {
                    // To is the start of the current day and From is derived from it using the
                    // selected period.
                    this.To = this.Context.Now.Date;
                    this.From = PeriodCalculator.Substract(this.To, this._period);
                }
            }

        }

        /// <summary>
        /// Patient's PatientFileTypes (documentation) specific
        /// </summary>
        public IEnumerable<PatientFileType> DocumentationFileTypes
        {
            get
            {
                if (this.Context == null)
                    return null;
                return this.Context.DocumentationFileTypes;
            }
        }
        #endregion

        #region life cycle

        public PatientDetailsViewModel()
        {
            // Context is still null here, so this sets only the period and not the range.
            this.Period = Mobile.Common.UI.ViewModels.Period.ThreeMonth;
        }

        public override void Initialize(IServiceConnection connection, IDataService dataService, ApplicationContext context)
        {
            base.Initialize(connection, dataService, context);

            // Setting the period again computes From and To now that Context and its clock exist.
            this.Period = Mobile.Common.UI.ViewModels.Period.ThreeMonth;
        }
        #endregion

        #region functions

        private void OnLoadPatientStarted()
        {
            if (this.LoadPatientStarted != null)
            {
                this.LoadPatientStarted(this, new EventArgs());
            }
        }

        private void OnLoadPatientCompleted(bool failed, IResponse response)
        {
            if (this.LoadPatientCompleted != null)
            {
                this.LoadPatientCompleted(this, new AsyncOperationEventArgs(failed, response));
            }
        }

        private void OnLoadPatientFileStarted()
        {
            if (this.LoadPatientFileStarted != null)
            {
                this.LoadPatientFileStarted(this, new EventArgs());
            }
        }

        private void OnLoadPatientFileCompleted(bool failed, IResponse response)
        {
            if (this.LoadPatientFileCompleted != null)
            {
                this.LoadPatientFileCompleted(this, new AsyncOperationEventArgs(failed, response));
            }
        }



        /// <summary>
        /// Loads patient details, is supposed to call after the Period has been set.
        /// </summary>
        public void LoadPatient()
        {
            // The started event is raised on the caller's thread. The completed event is raised
            // from the continuation, which need not run on that thread.
            this.OnLoadPatientStarted();

            var task = Task.Factory.StartNew<PatientInfoResponse>(() =>
            {
                // NextPatientId, From and To are read when the task runs, not when LoadPatient is
                // called. If SelectedPractice is null, this throws and the task faults.
                var response = this.DataService.GetPatientInfo(this.ServiceConnection, this.Context.GetServiceCredentials(), this.Context.SelectedPractice.Id, this.NextPatientId);
                var billingResponse = this.DataService.GetBillingCertificates(
                    this.ServiceConnection, 
                    this.Context.GetServiceCredentials(),
                    this.Context.SelectedPractice.Id,
                    this.NextPatientId,
                    this.From,
                    this.To);

                // A failed billing request does not fail the load. The patient then gets an empty
                // array, so BillingCertificates is never left unset here.
                if (!billingResponse.ResponseInfo.Failed)
                {
                    response.Patient.BillingCertificates = billingResponse.BillingCertificates;
                }
                else
                {
                    response.Patient.BillingCertificates = new BillingCertificate[] { };
                }
                return response;
            });

            task.ContinueWith((t) =>
            {
                bool failed = !this.ValidateTask(t);
                // Only on success are the view model and the shared context both given the new
                // patient, so other views see the same patient.
                if (!failed)
                {
                    this.Patient = t.Result.Patient;
                    this.GlobalPatient.Patient = t.Result.Patient;
                }
                
                // Result is read only when the task has not faulted, because reading Result of a
                // faulted task throws.
                this.OnLoadPatientCompleted(failed, t.IsFaulted ? null : t.Result);
            });
        }

        /// <summary>
        /// Loads patient file-respectively MedicalData details, is supposed to call after the Period has been set.
        /// </summary>
        public void LoadPatientFile()
        {
            this.OnLoadPatientFileStarted();

            var task = Task.Factory.StartNew<PatientFileResponse>(() =>
            {
                return this.DataService.GetPatientFile(this.ServiceConnection,
                    this.Context.GetServiceCredentials(),
                    this.Context.SelectedPractice.Id,
                    this.Context.ConfigurationId,
                    this.NextPatientId,
                    this.From,
                    this.To,
                    PatientFileOptions.PatientFileEntries | PatientFileOptions.ImportantData);
            });

            task.ContinueWith((t) =>
            {
                // The list exists even on failure, so a failed load replaces earlier entries with
                // an empty list instead of keeping the previous patient's data.
                var entries = new List<PatientFileEntry>();

                bool failed = !this.ValidateTask(t);

                if (!failed)
                {
                    // Order of entries: patient file entries, then important data, then the
                    // long-term medications appended below.
                    entries.AddRange(t.Result.PatientFileEntries);
                    entries.AddRange(t.Result.ImportantData);

                    string longTermMedicationType = "DM";
                    string longTermMedicationTypeName = string.Empty;
                    // If no matching file type is configured, the key falls back to the internal
                    // type and the name stays empty.
                    string longTermMedicationTypeKey = longTermMedicationType;

                    if (this.Context.PatientFileTypes != null)
                    {
                        // The first configured file type whose internal type matches supplies the
                        // display name and the key.
                        var appLongTermMedicationType = this.Context.PatientFileTypes.Where(x => x.TypeInternal == longTermMedicationType).FirstOrDefault();
                        longTermMedicationTypeName = appLongTermMedicationType != null ? appLongTermMedicationType.TypeName : "";
                        longTermMedicationTypeKey = appLongTermMedicationType != null ? appLongTermMedicationType.Type : longTermMedicationType;
                    }

                    // Every medication entry gets Id -1, so Id cannot tell these entries apart.
                    // Created is the current time, not a stored value.
                    foreach (var medication in t.Result.LongTermMedications)
                    {
                        // !!! Fake a PatientFileEntry object wich makes it possible to display long term medication in the same list than the ordinary "Karteikarte".
                        var fakePatientFileEntry = new PatientFileEntry()
                        {
                            Id = -1,
                            BillingCertificateId = null,
                            Confidential = false,
                            Created = this.Context.Now,
                            EffectiveDate = medication.MedicationStart,
                            OrderNr = 0,
                            PatientId = medication.PatientId,
                            PracticeId = this.Context.SelectedPractice.Id,
                            PractitionerId = null,
                            Text = Formatter.FormatLongTermMedication(medication.PZN, medication.Drug, medication.MedicationStart, medication.MedicationEnd),
                            Type = longTermMedicationTypeKey,
                            TypeInternal = longTermMedicationType,
                            TypeName = longTermMedicationTypeName,
                        };

                        entries.Add(fakePatientFileEntry);
                    }
                }

                // One list instance is shared by the context and both properties, so a change
                // through one of them shows in the others.
                this.GlobalPatient.FileEntries = entries;

                this.PatientFile = entries;
                this.MedicalData = entries;

                this.OnLoadPatientFileCompleted(failed, t.IsFaulted ? null : t.Result);
            });
        }

        #endregion
    }
}
