namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    using System;
    using System.Collections.Generic;
    using ClientModel;
    using Annotations;

    /// <summary>
    /// Supported XD-functionalities for retrieving and transmitting medical
    /// information (this by far excludes all statistical functionalities!).
    /// This interface has nothing to do (whatsoever) with a specific interface
    /// specification of wether to use REST or COM+, it's more a functionality
    /// wish-list for our mobile app to create modules against. The way the
    /// functionality is implemented implies which technology may be used for the
    /// communication.
    /// </summary>

    public interface IDataService : IMobileApi
    {
        #region Login and user management

        /// <summary>
        /// "Re-usable" login at service (using only login-credentials)
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.UserAction, Summary = "Login")]
        ValidateResponse ValidateUser(IServiceConnection connection,
            IServiceCredentials credentials);

        /// <summary>
        /// Activation takes no credentials, only the connection and the device's id and name. It is
        /// tagged as part of login like ValidateUser. moduleIds is a params array, so a call that
        /// names no modules passes an empty array rather than null, and implementations should
        /// treat an empty list as a valid request.
        /// </summary>
        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.UserAction, Summary = "Login")]
        ActivateResponse Activate(IServiceConnection connection,
            string deviceId, string deviceName, params string[] moduleIds);
        
        /// <summary>
        /// Also triggered during login, next to ValidateUser and Activate. It takes the same
        /// connection and credentials as ValidateUser, so callers can reuse one credentials object
        /// for the whole login sequence. The practice ids returned here are the kind of long
        /// practiceId the list, patient and benefits calls below expect.
        /// </summary>
        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.UserAction, Summary = "Login")]
        PracticesResponse GetPractices(IServiceConnection connection,
            IServiceCredentials credentials);

        /// <summary>
        /// Get waiting list info ("wartelisten") of practice for given configuration
        /// and date span. If configurationId is set to null the default
        /// configuration will be used.
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.UserAction,
            Summary = "User selected a practice and a configuration")]
        WaitingListsResponse GetWaitingLists(
            IServiceConnection connection,
            IServiceCredentials credentials,
            long practiceId,
            long? configurationId,
            DateTime from, DateTime to);

        /// <summary>
        /// Returns all items belonging to given waiting-list ("warteliste")
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.UserAction,
            Summary = "User selected a waitinglist")]
        WaitingListItemsResponse GetWaitingListItems(
            IServiceConnection connection,
            IServiceCredentials credentials,
            long waitingListId,
            DateTime from, DateTime to);

        /// <summary>
        /// Get recall info ("recalllisten") of practice for given configuration
        /// and date span. If configurationId is set to null the default
        /// configuration will be used.
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.UserAction,
            Summary = "User selected a practice and a configuration")]
        RecallListsResponse GetRecallLists(
            IServiceConnection connection,
            IServiceCredentials credentials,
            long practiceId,
            long? configurationId,
            DateTime from, DateTime to);

        /// <summary>
        /// Returns all items belonging to given recalllist ("recallliste")
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.UserAction,
            Summary = "User selected a recalllist")]
        RecallListItemsResponse GetRecallListItems(
            IServiceConnection connection,
            IServiceCredentials credentials,
            long recallListId,
            DateTime from, DateTime to);

        /// <summary>
        /// Get appointment info of practice for given configuration and date
        /// span. If configurationId is set to null the default configuration
        /// will be used.
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.UserAction,
            Summary = "User selected a practice and a configuration")]
        AppointmentListsResponse GetAppointmentLists(
            IServiceConnection connection,
            IServiceCredentials credentials,
            long practiceId,
            long? configurationId,
            DateTime from, DateTime to);

        /// <summary>
        /// Returns all items belonging to given appointment list
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.UserAction,
            Summary = "User selected an appointmentlist")]
        AppointmentListItemsResponse GetAppointmentListItems(
            IServiceConnection connection,
            IServiceCredentials credentials,
            long appointmentListId,
            DateTime from, DateTime to);

        /// <summary>
        /// Returns information about the given practice patient.
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.ViewLoad,
            Summary = "PatientView")]
        PatientInfoResponse GetPatientInfo(
            IServiceConnection connection,
            IServiceCredentials credentials,
            long practiceId, long patientId);

        /// <summary>
        /// Overload that finds the patient by a global identifier string instead of the numeric
        /// patient id, within the same practice. It carries no MethodTrigger attribute. Attributes
        /// belong to each method separately, so the triggers on the long-based overload above do
        /// not describe this one. Anything that lists calls by their triggers will not show it.
        /// </summary>
        PatientInfoResponse GetPatientInfo(
            IServiceConnection connection,
            IServiceCredentials credentials,
            long practiceId, string globalPatientIdentifier);

        /// <summary>
        /// Get patient-image
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.ViewLoad,
            Summary = "PatientView")]
        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.ViewLoad,
            Summary = "AppointmentList")]
        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.ViewLoad,
            Summary = "RecallList")]
        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.ViewLoad,
            Summary = "WaitingList")]
        PatientImageResponse GetPatientImage(
            IServiceConnection connection,
            IServiceCredentials credentials,
            long patientId);

        /// <summary>
        /// Returns the patient files (the dossier) of the given patient.
        /// Applying additional options you'll be able to obtain all images or
        /// just a couple of attachment-file-headers, narrow down the date
        /// restriction etc.
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.ViewLoad,
            Summary = "Patient-detail view")]
        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.ViewLoad,
            Summary = "Patient-file view (the view where the user can edit and delete entries)")]
        PatientFileResponse GetPatientFile(IServiceConnection connection,
            IServiceCredentials credentials, long practiceId,
            long configurationId, long patientId, DateTime from, DateTime to,
            PatientFileOptions options = PatientFileOptions.None);

        /// <summary>
        /// Fetches a single entry by its own id rather than a patient's whole file, but returns the
        /// same PatientFileResponse type as GetPatientFile. The parameter order differs from
        /// GetPatientFile: configurationId comes after the entry id, there is no practice or
        /// patient id, and there is no date range. The default None for options is taken from this
        /// interface declaration at compile time whenever the method is called through
        /// IDataService. A different default declared on an implementing class is only used when
        /// the call goes through that class type.
        /// </summary>
        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.ViewLoad,
            Summary = "PatientView")]
        PatientFileResponse GetPatientFileEntry(
            IServiceConnection connection,
            IServiceCredentials credentials,
            long patientFileEntryId, long configurationId,
            PatientFileOptions options = PatientFileOptions.None);

        /// <summary>
        /// Delete entry of patient-file dossier/case
        /// </summary>
        
        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.UserAction,
            Summary = "User deletes a patient-file entry")]
        Response DelPatientFileEntry(IServiceConnection connection,
            IServiceCredentials credentials, long patientFileEntryId);

        /// <summary>
        /// Get configurations of current user (in the current station on the current day)
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.UserAction, Summary = "Login")]
        UserConfigurationInfoResponse GetUserConfigurationInfos(
            IServiceConnection connection,
            IServiceCredentials credentials);

        /// <summary>
        /// Get information about current user
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.UserAction, Summary = "Login")]
        EmployeeInfoResponse GetEmployeeInfo(
            IServiceConnection connection,
            IServiceCredentials credentials);

        /// <summary>
        /// Get image of a given user
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.ViewLoad, Summary = "Menu")]
        UserImageResponse GetUserImage(
            IServiceConnection connection,
            IServiceCredentials credentials,
            long userId);
        #endregion

        #region Benefits module

        /// <summary>
        /// Returns a list of billing certifications (Abrechnungsbescheinigungen,
        /// short: "Abrechnungsnachweis") of the given patient for our benefits module. The
        /// date restriction must be set to cover another period than 90 days.
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.ViewLoad,
            Summary = "PatientView")]
        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.ViewLoad,
            Summary = "EntryRecord")]
        BillingCertificatesResponse GetBillingCertificates(
            IServiceConnection connection,
            IServiceCredentials credentials,
            long practiceId, long patientId, DateTime from, DateTime to);

        #endregion

        #region Health benefits module

        /// <summary>
        /// Returns a list of healthcare accounts overview of the given practice and date range.
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.ViewLoad, Summary = "Benefits")]
        BenefitsResponse GetBenefits(IServiceConnection connection,
            IServiceCredentials credentials,
            long practiceId, DateTime from, DateTime to);

        /// <summary>
        /// Find a list of patients matching the given search text.
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.UserAction,
            Summary = "User entered a search string and started searching")]
        PatientSearchResponse FindPatients(IServiceConnection connection,
            IServiceCredentials credentials, long practiceId,
            string searchText);

        #endregion

        #region Patient file

        /// <summary>
        /// Retrieve a list of PatientFileTypes
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.UserAction,
            Summary = "Zeilentypen")]
        PatientFileTypesResponse GetPatientFileTypes(
            IServiceConnection connection,
            IServiceCredentials credentials,
            long configurationId);
        
        /// <summary>
        /// Returns the employee relations ("organisations-/kassenbeziehungen")
        /// of a practice-employee.
        /// In case of paramters 'from' and/or 'to' being set only the practice
        /// relations which have changed within the date-range will be
        /// retrieved. (This may help to speed up the query to be answered due
        /// to an incremental update-request).
        /// Only available since API level 3.
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.ViewLoad, Summary = "EntryRecord")]
        EmployeeRelationsResponse GetEmployeeRelations(
            IServiceConnection connection,
            IServiceCredentials credentials,
            long employeeId,
            long practiceId, DateTime? from = null, DateTime? to = null);
        
        /// <summary>
        /// Returns the textmodules of a practice (e.g. used on card replacement)
        /// Only available since API level 5.
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.ViewLoad, Summary = "EntryRecord")]
        TextModulesResponse GetTextModules(IServiceConnection connection,
            IServiceCredentials credentials,
            long practiceId, long configurationId, string typeFilter);

        /// <summary>
        /// Version 3 of the SetPatientFile-transmission.
        /// Upon successfull invokation returns the new created PatientFileEntry
        /// within the Result object; Implicat possible non-timeout errors must
        /// be handled via the Response.Error-object. On timeout/connection
        /// reset error the block will be scheduled for a later upload to
        /// compendium.
        /// </summary>

        [MethodTrigger(
            TriggeringApplication = MethodTriggerString.APP_PATIENTS,
            TriggeredBy = MethodTriggerObject.UserAction,
            Summary = "User filled in all necessary information and started transfering the data")]
        PatientFileResponse SetPatientFile(IServiceConnection connection,
            IServiceCredentials credentials,
            IEnumerable<PatientFileEntry> items);
        #endregion
    }
}
