/*
 * Edits one patient file entry for the current patient and sends it to the data service. Bound
 * properties write through to a private PatientFileEntry, and each real change sets
 * PersistRequired so Persist knows there is something to send. Changing the date starts background
 * loads of related physicians and billing certificates. Their continuations reselect the entry's
 * physician, speciality and certificate while keeping the dirty flag as it was. Text modules are
 * fetched once into the shared context and filtered to the entry's type. Call Initialize first,
 * then CreateNewEntry, SetCurrentEntry or SetEntryFromJson before editing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.Types;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Json;

namespace VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels
{
    public class PatientFileEntryViewModel : ViewModelBase
    {
        /// <summary>
        /// Events come in Started/Completed pairs; each Completed carries a failure flag and the
        /// service response, which is null when the task faulted or no call was made.
        /// </summary>
        public event EventHandler LoadRelatedPhysiciansStarted;
        public event EventHandler<AsyncOperationEventArgs> LoadRelatedPhysiciansCompleted;
        public event EventHandler PersistStarted;
        public event EventHandler<AsyncOperationEventArgs> PersistCompleted;
        public event EventHandler LoadTextModulesStarted;
        public event EventHandler<AsyncOperationEventArgs> LoadTextModulesCompleted;
        public event EventHandler LoadBillingCertificatesStarted;
        public event EventHandler<AsyncOperationEventArgs> LoadBillingCertificatesCompleted;

        private IEnumerable<PatientFileType> _allPatientFileTypes;
        private EmployeeInfo _selectedPhysician;
        private MedicalSpeciality _selectedSpeciality;
        private BillingCertificate _selectedBillingCertificate;
        private DateTime _selectedDate;
        private bool _isBusy;
        private IEnumerable<EmployeeInfo> _relatedPhysicians;
        private IEnumerable<BillingCertificate> _billingCertificates;
        private string _text;
        private MedicalSpeciality[] _medicalSpecialities;
        private IEnumerable<TextModule> _textModules;
        private bool _textModulesEnabled;
        /// <summary>
        /// Starts as an empty entry so setters can write through before any create or set call;
        /// CreateNewEntry and SetCurrentEntry replace it.
        /// </summary>
        private PatientFileEntry _currentEntry = new PatientFileEntry();
        private bool _persistRequired;
        /// <summary>
        /// While true, PersistRequired changes are written straight to the field instead of through
        /// SetProperty; SetCurrentEntry and CreateNewEntry switch it on around their bulk
        /// assignments.
        /// </summary>
        private BoolFlag _suspendPersistRequiredEvent = (BoolFlag)false;
        #region properties
        public IEnumerable<PatientFileType> AllPatientFileTypes
        {
            get { return _allPatientFileTypes; }
            set { SetProperty(ref _allPatientFileTypes, value);}
        }


        private PatientFileEntry CurrentEntry
        {
            get { return _currentEntry; }
            set { _currentEntry = value; }
        }

        public bool IsImageEntry
        {
            // True only when the first attachment is an image with non-empty data; later
            // attachments are never examined.
            get { return GetFirstImageAttachment() != null; }
        }

        /// <summary>
        /// Returns an empty array rather than null when there is no image attachment, so callers
        /// can check Length.
        /// </summary>
        public byte[] GetImage()
        {
            var image = GetFirstImageAttachment();
            if (image != null)
            {
                return image.Body.BinaryData;
            }
            return new byte[]{};
        }

        private Data GetFirstImageAttachment()
        {
            
            if (CurrentEntry != null && CurrentEntry.Attachments.Length > 0)
            {
                var att = CurrentEntry.Attachments[0];
                // The MIME check is a prefix match, so image/png and image/jpeg both qualify; an
                // attachment with empty data counts as no image.
                if (att.Header.MimeType.StartsWith("image") && att.Body.BinaryData.Length > 0)
                {
                    return att;
                }
            }
            return null;
        }

        public IEnumerable<EmployeeInfo> RelatedPhysicians
        {
            get { return _relatedPhysicians; }
            set { SetProperty(ref _relatedPhysicians, value);}
        }

        /// <summary>
        /// Null when the context has no current patient; CreateNewEntry(string, DateTime) and
        /// LoadBillingCertificates read its Id, so they need one.
        /// </summary>
        public PatientInfo Patient
        {
            get
            {
                if (Context.CurrentPatient == null)
                {
                    return null;
                }
                return Context.CurrentPatient.Patient;
            }
        }

        

        public string TypeInternal
        {
            get { return CurrentEntry.TypeInternal; }
        }

        public string TypeName
        {
            get { return CurrentEntry.TypeName; }
        }

        public long PatientId
        {
            get { return CurrentEntry.PatientId; }
        }

        
        

        
        public long PracticeId
        {
            get { return CurrentEntry.PracticeId; }
        }

        public IEnumerable<BillingCertificate> BillingCertificates
        {
            get { return _billingCertificates; }
            set { SetProperty(ref _billingCertificates, value); }
        }

        public EmployeeInfo SelectedPhysician 
        { 
            get { return _selectedPhysician; }
            set
            {
                // Only a different physician proceeds, so assigning the same one neither touches
                // the entry nor marks it dirty.
                if (_selectedPhysician != value)
                {
                    // The field is updated before MedicalSpecialities is set because that setter
                    // calls SelectSpecialityFromEntry, which reads SelectedPhysician.
                    SetProperty(ref _selectedPhysician, value);
                    if (_selectedPhysician != null)
                    {
                        // A physician without specialities gets an empty array so
                        // SelectSpecialityFromEntry has a sequence to query.
                        MedicalSpecialities = _selectedPhysician.MedicalSpecialities == null ? new MedicalSpeciality[] {} : _selectedPhysician.MedicalSpecialities;
                        CurrentEntry.PhysicianId = _selectedPhysician.Id;
                        CurrentEntry.Physician = _selectedPhysician.User;
                    }
                    else
                    {
                        MedicalSpecialities = new MedicalSpeciality[]{};
                        CurrentEntry.PhysicianId = null;
                        CurrentEntry.Physician = null;
                    }
                    PersistRequired = true;
                }
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    SetProperty(ref _text, value);
                    // Written through to the entry so Persist sends the edited text.
                    CurrentEntry.Text = _text;
                    PersistRequired = true;
                }
            }
        }


        public MedicalSpeciality[] MedicalSpecialities
        {
            get { return _medicalSpecialities; }
            set
            {
                SetProperty(ref _medicalSpecialities, value);
                // Every assignment, even of an identical array, reruns the speciality selection
                // against the entry's stored speciality id.
                SelectSpecialityFromEntry();
            }
        }

        public MedicalSpeciality SelectedSpeciality 
        { 
            get { return _selectedSpeciality; }
            set
            {
                if (_selectedSpeciality != value)
                {
                    SetProperty(ref _selectedSpeciality, value);
                    if (_selectedSpeciality != null)
                    {
                        // Id and Code are kept in step on the entry; clearing the selection nulls
                        // both.
                        CurrentEntry.MedicalSpecialityId = _selectedSpeciality.Id;
                        CurrentEntry.MedicalSpeciality = _selectedSpeciality.Code;
                    }
                    else
                    {
                        CurrentEntry.MedicalSpecialityId = null;
                        CurrentEntry.MedicalSpeciality = null;
                    }
                    PersistRequired = true;
                }
            }
        }

        public BillingCertificate SelectedBillingCertificate
        {
            get { return _selectedBillingCertificate; }
            set
            {
                if (_selectedBillingCertificate != value)
                {
                    SetProperty(ref _selectedBillingCertificate, value);
                    if (_selectedBillingCertificate != null)
                    {
                        // Same pattern as the speciality: id and code copied together, both nulled
                        // when nothing is selected.
                        CurrentEntry.BillingCertificateId = _selectedBillingCertificate.Id;
                        CurrentEntry.BillingCertificate = _selectedBillingCertificate.Code;
                    }
                    else
                    {
                        CurrentEntry.BillingCertificateId = null;
                        CurrentEntry.BillingCertificate = null;
                    }
                    PersistRequired = true;
                }
            }
        }


        public IEnumerable<TextModule> TextModules
        {
            get { return _textModules; }
            // Private setter: within this class only Initialize, LoadTextModules, SetEntryFromJson
            // and CreateNewEntry replace this list.
            private set { SetProperty(ref _textModules, value); }
        }

        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                // Compares the raw value but stores only its date part, so a value at 14:30 on the
                // selected day differs from the stored midnight value and reruns the loads
                // although the stored date stays the same.
                if (_selectedDate != value)
                {
                    SetProperty(ref _selectedDate, value.Date);
                    CurrentEntry.EffectiveDate = _selectedDate;
                    // Physicians and certificates are requested for this date, so both are
                    // reloaded in the background; each returns at once if no user or practice is
                    // selected.
                    LoadRelatedPhysicians();
                    LoadBillingCertificates();
                    PersistRequired = true;
                }
            }
        }
        

        public bool IsBusy
        {
            get { return _isBusy; }
            // Set by Persist for the duration of a save and checked there to refuse overlapping
            // saves.
            private set { SetProperty(ref _isBusy, value); }
        }

        #endregion
        #region methods
        /// <summary>
        /// Seeds the lists from what the context already holds; TextModules is the unfiltered
        /// context list until an entry is created or loaded.
        /// </summary>
        public override void Initialize(IServiceConnection connection, IDataService dataService, ApplicationContext context)
        {
            base.Initialize(connection, dataService, context);
            RelatedPhysicians = context.RelatedPhysicians;
            AllPatientFileTypes = context.PatientFileTypes;
            TextModules = context.TextModules;
        }
        /// <summary>
        /// These On helpers raise their event only when a handler is attached; Completed variants
        /// wrap the failure flag and response in AsyncOperationEventArgs.
        /// </summary>
        private void OnLoadRelatedPhysiciansCompleted(bool failed, IResponse response)
        {
            if (LoadRelatedPhysiciansCompleted != null)
            {
                LoadRelatedPhysiciansCompleted(this, new AsyncOperationEventArgs(failed, response));
            }
        }
        private void OnLoadTextModulesStarted()
        {
            if (LoadTextModulesStarted != null)
            {
                LoadTextModulesStarted(this, EventArgs.Empty);
            }
        }
        private void OnLoadTextModulesCompleted(bool failed, IResponse response)
        {
            
            if (LoadTextModulesCompleted != null)
            {
                LoadTextModulesCompleted(this, new AsyncOperationEventArgs(failed, response));
            }
        }
        private void OnLoadRelatedPhysiciansStarted()
        {
            if (LoadRelatedPhysiciansStarted != null)
            {
                LoadRelatedPhysiciansStarted(this, EventArgs.Empty);
            }
        }
        private void OnLoadBillingCertificatesStarted()
        {
            if (LoadBillingCertificatesStarted != null)
            {
                LoadBillingCertificatesStarted(this, EventArgs.Empty);
            }
        }
        private void OnLoadBillingCertificatesCompleted(bool failed, IResponse response)
        {
            if (LoadBillingCertificatesCompleted != null)
            {
                LoadBillingCertificatesCompleted(this, new AsyncOperationEventArgs(failed, response));
            }
        }
        private void OnPersistStarted()
        {
            if (PersistStarted != null)
            {
                PersistStarted(this, EventArgs.Empty);
            }
        }
        private void OnPersistCompleted(bool failed, IResponse response)
        {
            if (PersistCompleted != null)
            {
                PersistCompleted(this, new AsyncOperationEventArgs(failed, response));
            }
        }

        /// <summary>
        /// Clearing the context cache forces LoadTextModules to fetch from the service instead of
        /// reporting the cached list.
        /// </summary>
        public void ReloadTextModules()
        {
            Context.TextModules = null;
            LoadTextModules();
        }

        public void LoadTextModules()
        {
            // Without a user or practice nothing is raised, not even the Started event.
            if (Context.UserInfo == null || Context.SelectedPractice == null)
            {
                return;
            }
            OnLoadTextModulesStarted();
            // With a cached list only Completed(false, null) is raised and TextModules is left as
            // it was.
            if (Context.TextModules == null)
            {
                // The request names every documentation file type joined by commas; types TXT and
                // DAT would be sent as "TXT,DAT".
                Task.Factory.StartNew(
                    () => DataService.GetTextModules(ServiceConnection, Context.GetServiceCredentials(), Context.SelectedPractice.Id, Context.ConfigurationId, string.Join(",", Context.DocumentationFileTypes.Select(x =>x.TypeInternal).ToArray())))
                    .ContinueWith(
                        task =>
                        {
                            var failed = !ValidateTask<TextModulesResponse>(task);
                            if (!failed)
                            {
                                // The full result is cached in the shared context, while this view
                                // model keeps only modules for the entry's type plus those with a
                                // blank type.
                                Context.TextModules = task.Result.TextModules;
                                TextModules =
                                    Context.TextModules.Where(x => x.TypeInternal == CurrentEntry.TypeInternal || string.IsNullOrWhiteSpace(x.TypeInternal)).ToList();
                                OnLoadTextModulesCompleted(failed  ,task.Result);
                            }
                            else
                            {
                                OnLoadTextModulesCompleted(failed  ,null);
                            }
                        }
                    );
            }
            else
            {
                OnLoadTextModulesCompleted(false ,null);
            }
        }

        /// <summary>
        /// Picks the physician to show: the entry's own physician if it has one (null if that id is
        /// not in the list), otherwise the signed-in user if listed, otherwise the first related
        /// physician.
        /// </summary>
        private void SetRelatedPhysicianFromEntry()
        {
            EmployeeInfo selectedItem = null;
            if (RelatedPhysicians != null && CurrentEntry != null && CurrentEntry.PhysicianId != null)
            {
                selectedItem =
                    RelatedPhysicians.Where(x => x.Id == CurrentEntry.PhysicianId)
                        .FirstOrDefault();
            }
            else if (RelatedPhysicians != null)
            {
                selectedItem =
                    RelatedPhysicians.Where(x => x.Id == Context.UserInfo.Id)
                        .FirstOrDefault();
                if (selectedItem == null)
                {
                    selectedItem = RelatedPhysicians.FirstOrDefault();
                }
            }
            SelectedPhysician = selectedItem;
            // Called explicitly because the SelectedPhysician setter does nothing when the same
            // physician is picked again, which would leave the speciality out of step with a newly
            // loaded entry.
            SelectSpecialityFromEntry();
        }

        private void SelectSpecialityFromEntry()
        {
            // No physician gives null; a stored speciality id selects its match, or null if
            // absent; with no id the first speciality wins. Example: specialities [A, B] and no
            // stored id selects A.
            SelectedSpeciality = SelectedPhysician != null ? CurrentEntry.MedicalSpecialityId != null ? MedicalSpecialities.Where(x => x.Id == CurrentEntry.MedicalSpecialityId).FirstOrDefault() : MedicalSpecialities.FirstOrDefault() : null;
        }

        private void LoadRelatedPhysicians()
        {
            if (Context.UserInfo == null || Context.SelectedPractice == null)
            {
                return;
            }
            OnLoadRelatedPhysiciansStarted();
            Task.Factory.StartNew(() => DataService.GetEmployeeRelations(ServiceConnection,Context.GetServiceCredentials(), Context.UserInfo.Id, Context.SelectedPractice.Id, null, SelectedDate))
                .ContinueWith(
                    task =>
                    {
                        var failed = !ValidateTask<EmployeeRelationsResponse>(task);
                        if (!failed)
                        {
                            // Physicians are sorted by surname and each one's specialities by
                            // name, with null lists replaced by empty arrays, before anything
                            // reads them.
                            task.Result.EmployeeRelations = task.Result.EmployeeRelations.OrderBy(x => x.Surname).ToArray();
                            foreach (var relation in task.Result.EmployeeRelations)
                            {
                                relation.MedicalSpecialities = (relation.MedicalSpecialities ?? new MedicalSpeciality[] {}).OrderBy(x => x.Name).ToArray();
                            }
                            RelatedPhysicians = task.Result.EmployeeRelations;
                            // Reselecting goes through setters that set PersistRequired; saving
                            // and restoring the flag keeps a background reload from marking an
                            // untouched entry dirty.
                            var persistRequired = PersistRequired;
                            SetRelatedPhysicianFromEntry();
                            PersistRequired = persistRequired;
                        }
                        // task.Result is read only when the task did not fault, since reading it
                        // on a faulted task throws.
                        OnLoadRelatedPhysiciansCompleted(failed, task.IsFaulted ? null : task.Result);
                    }
                );
        }

        /// <summary>
        /// Selects the certificate whose id equals the entry's; an entry with no certificate id, or
        /// one missing from the list, ends with no selection.
        /// </summary>
        private void SetBillingCertificateFromEntry()
        {
            BillingCertificate selectedItem = null;
            if (BillingCertificates != null && CurrentEntry != null)
            {
                selectedItem =
                        BillingCertificates.Where(x => x.Id == CurrentEntry.BillingCertificateId)
                            .FirstOrDefault();
            }
            SelectedBillingCertificate = selectedItem;
        }

        private void LoadBillingCertificates()
        {
            if (Context.UserInfo == null || Context.SelectedPractice == null)
            {
                return;
            }
            OnLoadBillingCertificatesStarted();
            // Queries certificates for the current patient and practice, passing SelectedDate for
            // both date arguments.
            Task.Factory.StartNew(() => DataService.GetBillingCertificates(ServiceConnection, Context.GetServiceCredentials(), Context.SelectedPractice.Id, Patient.Id, SelectedDate, SelectedDate))
                .ContinueWith(
                    task =>
                    {
                        var failed = !ValidateTask<BillingCertificatesResponse>(task);
                        if (!failed)
                        {
                            BillingCertificates = task.Result.BillingCertificates;
                            // Same save and restore of the dirty flag as in the physician reload.
                            var persistRequired = PersistRequired;
                            SetBillingCertificateFromEntry();
                            PersistRequired = persistRequired;
                        }
                        OnLoadBillingCertificatesCompleted(failed, task.IsFaulted ? null : task.Result);
                    }
                );
        }

        public bool PersistRequired
        {
            get { return _persistRequired; }
            // While SuspendPersistRequiredEvent is set the field is written directly instead of
            // through SetProperty.
            private set 
            { 
                if(SuspendPersistRequiredEvent)
                {
                    _persistRequired = value;
                }
                else
                {SetProperty(ref _persistRequired, value); }
                
            }
        }
        /// <summary>
        /// Returned by ref so that True() and False() act on the stored field itself.
        /// </summary>
        public ref BoolFlag SuspendPersistRequiredEvent { get { return ref _suspendPersistRequiredEvent; } }
        
        public bool TextModulesEnabled
        {
            get { return _textModulesEnabled; }
            set
            {
                SetProperty(ref _textModulesEnabled, value);
               
            }
        }

        /// <summary>
        /// Guards run in order: a save already running, then the Documentation module licence
        /// (reported through OnError), then whether anything changed; only past all three are the
        /// Started event and the service call made.
        /// </summary>
        public void Persist()
        {
            if (IsBusy)
            {
                return;
            }
            if(Context.GetActivationState(ApplicationModule.Documentation) != ActivationState.Activated)
            {
                OnError(new SecurityException("You do not possess the required license to use this functionality!"));
                return;
            }
            if(!PersistRequired)
            {
                return;
            }
            // Set before the task starts so a second call made meanwhile stops at the first guard.
            IsBusy = true;
            OnPersistStarted();
            Task.Factory.StartNew(() =>
            {
                // Created is restamped with the local clock at send time, overwriting the
                // Context.Now value set by CreateNewEntry.
                CurrentEntry.Created = DateTime.Now;
                return DataService.SetPatientFile(ServiceConnection, Context.GetServiceCredentials(), new PatientFileEntry[] { CurrentEntry });
            }
               )
                .ContinueWith(
                    task =>
                    {
                        // IsBusy is cleared on success and failure alike, but PersistRequired only
                        // on success, so a failed save can be retried.
                        IsBusy = false;
                        var failed = !ValidateTask<PatientFileResponse>(task);
                        if (!failed)
                        {
                            PersistRequired = false;
                        }
                        OnPersistCompleted(failed, task.IsFaulted ? null : task.Result);
                    }
                )
                ;
        }

        

        /// <summary>
        /// Replaces the entry, copies its text and date into the bound properties with dirty
        /// tracking suspended, then reports the entry as unchanged; a date change here can start
        /// the reloads that later reselect from this entry.
        /// </summary>
        public void SetCurrentEntry(PatientFileEntry entry)
        {
            CurrentEntry = entry;
            SuspendPersistRequiredEvent.True();
            try
            {
                Text = CurrentEntry.Text;
                SelectedDate = CurrentEntry.EffectiveDate;
            }
            finally
            {
                SuspendPersistRequiredEvent.False();
            }
            PersistRequired = false;
        }
        

        /// <summary>
        /// Returns false and leaves the current entry untouched when the JSON cannot be
        /// deserialized.
        /// </summary>
        public bool SetEntryFromJson(string json)
        {
            PatientFileEntry entry = null;
            var deserialized = Converter.TryDeserialize(json, out entry);
            if (deserialized)
            {
                SetCurrentEntry(entry);
                if (Context.TextModules != null)
                {
                    // Same filter as in LoadTextModules: modules for this entry's type plus those
                    // with a blank type.
                    TextModules = Context.TextModules.Where(x => x.TypeInternal == entry.TypeInternal || string.IsNullOrWhiteSpace(x.TypeInternal) );
                }
                else
                {
                    TextModules = null;
                }
            }
            return deserialized;
        }

        /// <summary>
        /// Builds the entry from the context, then swaps in the given patient id; the inner call
        /// still reads Patient.Id first, so a current patient is needed.
        /// </summary>
        public void CreateNewEntry(long patientId, string typeInternal, DateTime effectiveDate)
        {
            CreateNewEntry(typeInternal, effectiveDate);
            CurrentEntry.PatientId = patientId;
        }
        
        public void CreateNewEntry(long patientId, DateTime effectiveDate, string name, string mimeType, byte[] data)
        {
            CreateNewEntry(effectiveDate, name, mimeType, data);
            CurrentEntry.PatientId = patientId;
        }


        /// <summary>
        /// Needs a current patient, selected practice, establishment and user in the context.
        /// </summary>
        public void CreateNewEntry(string typeInternal,DateTime effectiveDate)
        {
            CurrentEntry = new PatientFileEntry();
            CurrentEntry.PatientId = Patient.Id;
            CurrentEntry.Created = Context.Now;
            CurrentEntry.EffectiveDate = effectiveDate.Date;
            CurrentEntry.PracticeId = Context.SelectedPractice.Id;
            CurrentEntry.EstablishmentId = Context.SelectedEstablishment.Id;
            CurrentEntry.AuthorId = Context.UserInfo.Id;
            CurrentEntry.Author = Context.User;
            // Resets the bound selections for the new entry with dirty tracking suspended; the
            // date assignment may start the background reloads.
            SuspendPersistRequiredEvent.True();
            try
            {
                SelectedPhysician = null;
                SelectedPhysician = null;
                SelectedSpeciality = null;
                SelectedBillingCertificate = null;
                Text = null;
                SelectedDate = CurrentEntry.EffectiveDate;

                var type = AllPatientFileTypes == null
                    ? null
                    : AllPatientFileTypes.Where(x => x.TypeInternal == typeInternal).FirstOrDefault();
                // A type code not found in AllPatientFileTypes, or no type list at all, falls back
                // to the TXT text type.
                if (type != null)
                {
                    CurrentEntry.TypeInternal = type.TypeInternal;
                    CurrentEntry.Type = type.Type;
                    CurrentEntry.TypeName = type.TypeName;
                }
                else
                {
                    CurrentEntry.TypeInternal = "TXT";
                    CurrentEntry.Type = "TXT";
                    CurrentEntry.TypeName = "Text";
                }

                if (Context.TextModules != null)
                {
                    TextModules =
                        Context.TextModules.Where(x => x.TypeInternal == CurrentEntry.TypeInternal || string.IsNullOrWhiteSpace(x.TypeInternal)).ToList();
                }
                else
                {
                    TextModules = null;
                }
            }
            catch{}
            finally
            {
                SuspendPersistRequiredEvent.False();
            }
            // A new entry starts clean, so Persist skips it until something is edited.
            PersistRequired = false;
        }
        /// <summary>
        /// Creates a DAT entry whose text is "-" and whose only attachment is built from the given
        /// name, MIME type and bytes.
        /// </summary>
        public void CreateNewEntry(DateTime effectiveDate,string name,string mimeType,byte[] data)
        {
            CreateNewEntry("DAT",effectiveDate);
            CurrentEntry.Text = "-";
            var atachment = new Data();
            atachment.Header.MimeType = mimeType;
            atachment.Header.Name = name;
            atachment.Body.BinaryData = data;
            CurrentEntry.Attachments = new[] {atachment};
            // Set after the inner call cleared the flag, so an attachment entry can be saved
            // without further edits.
            PersistRequired = true;
        }

        

        #endregion
    }
}
