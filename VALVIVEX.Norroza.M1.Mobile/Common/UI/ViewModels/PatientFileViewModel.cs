using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;

namespace VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels
{
    /// <summary>
    /// Loads, filters and deletes the current patient's file entries. Each load raises its Started
    /// event before its Completed event, even when it cannot run. A delete with no selection raises
    /// neither.
    /// </summary>
    public class PatientFileViewModel : ViewModelBase
    {
        #region Member
        private DateTime _from;
        private DateTime _to;
        private long _practiceId;
        private IEnumerable<PatientFileEntry> _patientFileEntries;
        private PatientFileEntry _selectedEntry;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the starting date range.
        /// </summary>
        public DateTime From
        {
            get { return _from; }
            set { SetProperty(ref _from, value); }
        }

        /// <summary>
        /// Gets or sets the end date range.
        /// </summary>
        public DateTime To
        {
            get { return _to; }
            set { SetProperty(ref _to, value); }
        }

        /// <summary>
        /// Gets or sets the specific practice that at which the examination takes place.
        /// </summary>
        public long PracticeId
        {
            get { return _practiceId; }
            set { SetProperty(ref _practiceId, value); }
        }

        /// <summary>
        /// Gets the patient file entries.
        /// </summary>
        public IEnumerable<PatientFileEntry> PatientFileEntries
        {
            get { return _patientFileEntries; }
            private set { SetProperty(ref _patientFileEntries, value); }
        }

        /// <summary>
        /// Gets the patient file types.
        /// </summary>
        public IEnumerable<PatientFileType> AllPatientFileTypes
        {
            get { return Context.PatientFileTypes; }
            private set { Context.PatientFileTypes = value; }
        }

        /// <summary>
        /// Gets only the (for the user) usable patient file types
        /// </summary>
        public IEnumerable<PatientFileType> UseablePatientFileTypes
        {
            get { return Context.DocumentationFileTypes; }
        }

        /// <summary>
        /// Gets or sets a patient file entry.
        /// </summary>
        public PatientFileEntry SelectedEntry
        {
            get { return _selectedEntry; }
            set { SetProperty(ref _selectedEntry, value); }
        }
        #endregion

        #region Events
        /// <summary>
        /// Event is raised to indicate the current patient file loading was completed.
        /// </summary>
        public event EventHandler<AsyncOperationEventArgs> PatientFileLoadingCompleted;

        /// <summary>
        /// Event is raised to indicate the current patient file loading process started.
        /// </summary>
        public event EventHandler PatientFileLoadingStarted;

        /// <summary>
        /// Event is raised to indicate the current patient file entry deleting process started.
        /// </summary>
        public event EventHandler PatientFileEntryDeleteStarted;

        /// <summary>
        /// Event is raised to indicate the current patient file entry deleting process was completed.
        /// </summary>
        public event EventHandler<AsyncOperationEventArgs> PatientFileEntryDeleteCompleted;

        /// <summary>
        /// Helper method raises the <see cref="PatientFileLoadingCompleted"/> event.
        /// </summary>
        /// <param name="failed"> Indicates that a connection issue occured.</param>
        /// <param name="response">A response describing the error.</param>
        private void OnPatientFileLoadingCompleted(bool failed, IResponse response)
        {
            if (PatientFileLoadingCompleted != null)
            {
                PatientFileLoadingCompleted(this, new AsyncOperationEventArgs(failed, response));
            }
        }

        /// <summary>
        /// Helper method raises the <see cref="PatientFileLoadingStarted"/> event.
        /// </summary>
        private void OnPatientFileLoadingStarted()
        {
            if (PatientFileLoadingStarted != null)
            {
                PatientFileLoadingStarted(this, new EventArgs());
            }
        }

        /// <summary>
        /// Helper method raises the <see cref="PatientFileEntryDeleteCompleted"/> event.
        /// </summary>
        /// <param name="failed"> Indicates that a connection issue occured.</param>
        /// <param name="response">The response describing the error.</param>
        private void OnPatientFileEntryDeleteCompleted(bool failed, IResponse response, long id)
        {
            if (PatientFileEntryDeleteCompleted != null)
            {
                PatientFileEntryDeleteCompleted(this, new AsyncOperationEventArgs(failed, response, id));
            }
        }

        /// <summary>
        /// Helper method raises the <see cref="PatientFileEntryDeleteStarted"/> event.
        /// </summary>
        private void OnPatientFileEntryDeleteStarted()
        {
            if (PatientFileEntryDeleteStarted != null)
            {
                PatientFileEntryDeleteStarted(this, new EventArgs());
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Initialize view model properties.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Starts with an empty array so bindings never see null before the first load. The
            // base constructor calls Initialize, so this runs before any derived constructor body
            // and before Context is assigned.
            PatientFileEntries = new PatientFileEntry[0];
        }

        /// <summary>
        ///  Loads a patient file from the server.
        /// </summary>
        public void LoadPatientFile()
        {
            // Stays null when there is no current patient or its Id is 0, which makes the overload
            // below fail at once.
            long? patientId = default(long?);

            if (Context.CurrentPatient != null && Context.CurrentPatient.Patient != null)
            {
                if (Context.CurrentPatient.Patient.Id != 0)
                {
                    patientId = Context.CurrentPatient.Patient.Id;
                }
            }

            LoadPatientFile(patientId);
        }

        /// <summary>
        /// Loads patient file for the specific ID from the server.
        /// </summary>
        /// <param name="patientId">The ID of the patient whose patient file should be loaded.</param>
        public void LoadPatientFile(long? patientId)
        {
            OnPatientFileLoadingStarted();

            // A missing or zero patient id, or a PracticeId of 0, skips the server call.
            if (patientId.HasValue && patientId.Value != 0 && PracticeId != 0)
            {
                // The patient id is passed as task state. PracticeId, From and To are read inside
                // the lambda when the task runs, so changes made after this call are still picked
                // up.
                Task.Factory.StartNew(
                        (patId) => DataService.GetPatientFile(ServiceConnection,
                                                              Context.GetServiceCredentials(),
                                                              PracticeId,
                                                              Context.ConfigurationId,
                                                              (long)patId,
                                                              From,
                                                              To,
                                                              PatientFileOptions.IncludeRealNames | PatientFileOptions.IncludeDeleted | PatientFileOptions.Attributes),
                        patientId.Value)
                    .ContinueWith(task =>
                        {
                            // On failure ValidateTask also raises TaskError or ResponseTaskError,
                            // before the Completed event below.
                            var failed = !ValidateTask(task);

                            if (!failed)
                            {
                                // OrderByDescending is deferred. The loop below and every later
                                // read of PatientFileEntries sort the server list again, newest
                                // Created first.
                                var entries = task.Result.PatientFileEntries.OrderByDescending(x => x.Created);
                                foreach (var entry in entries)
                                {
                                    // Entries whose type is not among the documentation file types
                                    // get new attributes that forbid deleting and editing. These
                                    // override whatever the server sent, and DeleteSelectedEntry
                                    // checks Deletable to refuse locally.
                                    if (Context.DocumentationFileTypes.Where(x => x.TypeInternal == entry.TypeInternal).Count() == 0)
                                    {
                                        entry.Attributes = new PatientFileEntryAttributes
                                        {
                                            Deletable = false,
                                            Editable = false,
                                        };
                                    }
                                }
                                // The property change is raised from the continuation, not from
                                // the thread that called LoadPatientFile.
                                PatientFileEntries = entries;
                            }
                            else
                            {
                                PatientFileEntries = new PatientFileEntry[0];
                            }

                            // A faulted task passes null because reading Result would rethrow its
                            // exception.
                            OnPatientFileLoadingCompleted(failed, task.IsFaulted ? null : task.Result);
                        });
            }
            else
            {
                // Exit with error in case the patient ID is NULL or PracticeID is 0
                PatientFileEntries = new PatientFileEntry[0];
                // Reported as failed with an empty Response rather than one from the server.
                OnPatientFileLoadingCompleted(true, new Response());
            }
        }

        /// <summary>
        /// Deletes the <see cref="SelectedEntry"/> entry from the server
        /// The <see cref="SelectedEntry"/> propertie has to be set in order to execute this method.
        /// </summary>
        /// <remarks>
        /// <see cref="PatientFileEntryDeleteCompleted"/> event raised if the method completes.
        /// </remarks>
        public void DeleteSelectedEntry()
        {
            // Without a selection nothing happens and no event is raised.
            if (SelectedEntry == null)
            {
                return;
            }

            OnPatientFileEntryDeleteStarted();

            // Refused locally with E403_Forbidden and no server call. Completed still carries the
            // entry id.
            if (SelectedEntry.Attributes.Deletable == false)
            {
                var response = new Response();
                response.ResponseInfo.ErrorCode = ErrorCode.E403_Forbidden;
                OnPatientFileEntryDeleteCompleted(true, response, SelectedEntry.Id);
                return;
            }

            // The id is passed as state to both the task and the continuation. A selection change
            // while the request runs therefore does not change which entry is deleted or removed
            // from the list.
            Task.Factory.StartNew((state) =>
                                {
                                    long id = (long)state;
                                    return DataService.DelPatientFileEntry(ServiceConnection, Context.GetServiceCredentials(), id);
                                }, SelectedEntry.Id)
                            .ContinueWith((task, state) =>
                                {
                                    var failed = !ValidateTask(task);
                                    long entryID = (long)state;

                                    if (!failed)
                                    {
                                        // Clears the selection whatever it now is, not only when
                                        // it is still the deleted entry.
                                        SelectedEntry = null;
                                        // Wraps the current sequence in another deferred filter.
                                        // Each deletion adds one more layer, and all layers are
                                        // evaluated again on every read.
                                        PatientFileEntries = PatientFileEntries.Where(x => x.Id != entryID);
                                    }

                                    OnPatientFileEntryDeleteCompleted(failed, task.IsFaulted ? null : task.Result, entryID);
                                }, SelectedEntry.Id);
        }

        /// <summary>
        /// Sets the patient file selection.
        /// </summary>
        /// <param name="entryId">The identifier of the record which should be selected.</param>
        public void SetSelection(long entryId)
        {
            // Leaves SelectedEntry null when no loaded entry has this id.
            SelectedEntry = PatientFileEntries.Where(x => x.Id == entryId).FirstOrDefault();
        }

        #endregion
    }
}
