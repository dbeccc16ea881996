/*
 * Wraps a remote patient-data service registered as "PatientAPI". Each public method sends one
 * request and returns the service's answer as a typed response. The constructor builds one
 * JsonRequest template per remote call from the attributes on the matching method, and these
 * templates are the only state an instance keeps. On each call a method copies its template, adds
 * the credentials through the base class, and sets its own parameters. Dates are converted to the
 * server's time zone and written as yyyyMMdd strings. The JSON text goes to the connection, and
 * the reply is parsed by the matching Converter method. Connection and credentials come in with
 * every call, so one instance is not bound to a single server or user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Json;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Annotations;

namespace EServiceProxy
{
    /// <summary>
    /// The highest version number in this class's Changelog, RequestParameter and
    /// RequestReturnValue attributes is 2, the same number the constructor passes to ApiInfo. A
    /// parameter or method marked with a higher number would go past the version the class
    /// announces.
    /// </summary>
    [MobileApi("PatientAPI")]
    public class EServiceProxy : MobileApiBase, IDataService
    {
        #region Fields
        /// <summary>
        /// Keeps only year, month and day as eight digits with no separators. Any time of day in a
        /// DateTime is dropped when it is sent, so a range is expressed in whole days.
        /// </summary>
        private const string DATE_FORMAT = "yyyyMMdd";
        /// <summary>
        /// These fields hold request templates built once by InitializeJsonRequests. The web
        /// methods only read them and work on copies, so the templates themselves never receive
        /// credentials or per-call values and stay reusable.
        /// </summary>
        private JsonRequest validateUserRequest;
        private JsonRequest activateRequest;
        private JsonRequest getPracticesRequest;
        private JsonRequest getWaitingListsRequest;
        private JsonRequest getWaitingListItemsRequest;
        private JsonRequest getRecallListsRequest;
        private JsonRequest getRecallListItemsRequest;
        private JsonRequest getAppointmentListsRequest;
        private JsonRequest getAppointmentListItemsRequest;
        private JsonRequest getPatientInfoRequest;
        private JsonRequest getPatientImageRequest;
        private JsonRequest getPatientFileRequest;
        private JsonRequest getPatientFileEntryRequest;
        private JsonRequest getUserConfigurationInfosRequest;
        private JsonRequest getEmployeeInfoRequest;
        private JsonRequest getUserImageRequest;
        private JsonRequest getBillingCertificatesRequest;
        private JsonRequest getBenefitsRequest;
        private JsonRequest findPatientsRequest;
        private JsonRequest getPatientFileTypesRequest;
        private JsonRequest getEmployeeRelationsRequest;
        private JsonRequest getTextModulesRequest;
        /// <summary>
        /// This template is built from the method name "SetPatientFile", so it carries the
        /// attributes of SetPatientFile, the only method that copies it.
        /// </summary>
        private JsonRequest addPatientFileRequest;
        private JsonRequest delPatientFileEntryRequest;
        #endregion Fields

        #region CompanionMethods
        /// <summary>
        /// Turns an optional date into its wire form with DATE_FORMAT. Null gives string.Empty, not
        /// null, so GetEmployeeRelations checks for null itself when it needs the parameter to be
        /// JSON null.
        /// </summary>
        private string FormatDate(DateTime? value)
        {
            if (value != null)
                return value.Value.ToString(DATE_FORMAT);
            else
                return string.Empty;
        }
        #endregion CompanionMethods

        /// <summary>
        /// The name in ApiInfo matches the MobileApi attribute on the class. Building the templates
        /// here means every web method can rely on its template field being set before any call.
        /// </summary>
        public EServiceProxy()
            : base(new ApiInfo("PatientAPI", 2))
        {
            InitializeJsonRequests();
        }

        /// <summary>
        /// Each call names a method of this class and lists that method's parameter types in
        /// declaration order, exactly as in its signature. When a method's parameters change, its
        /// list here must be changed in the same way so both stay in step.
        /// </summary>
        private void InitializeJsonRequests()
        {
            // this method is executed in the constructor and initializes local JSON requests that are
            // instantiated from method attributes. with this, call ValidateUser later is
            // just a matter of cloning the corresponding JsonRequest and setting the user parameters
            this.validateUserRequest = base.CreateJsonRequestFromMethodAttributes(
                "ValidateUser",
                typeof(IServiceConnection),
                typeof(IServiceCredentials)
            );
            // This is the only list without IServiceCredentials, matching Activate, which sends no
            // user name or password. The last type is string[] because Activate declares moduleIds
            // with params.
            this.activateRequest = base.CreateJsonRequestFromMethodAttributes(
                "Activate",
                typeof(IServiceConnection),
                typeof(string),
                typeof(string),
                typeof(string[])
            );
            this.getPracticesRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetPractices",
                typeof(IServiceConnection),
                typeof(IServiceCredentials)
            );
            this.getWaitingListsRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetWaitingLists",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long),
                typeof(long?),
                typeof(DateTime),
                typeof(DateTime)
            );
            this.getWaitingListItemsRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetWaitingListItems",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long),
                typeof(DateTime),
                typeof(DateTime)
            );
            this.getRecallListsRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetRecallLists",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long),
                typeof(long?),
                typeof(DateTime),
                typeof(DateTime)
            );
            this.getRecallListItemsRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetRecallListItems",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long),
                typeof(DateTime),
                typeof(DateTime)
            );
            this.getAppointmentListsRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetAppointmentLists",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long),
                typeof(long?),
                typeof(DateTime),
                typeof(DateTime)
            );
            this.getAppointmentListItemsRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetAppointmentListItems",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long),
                typeof(DateTime),
                typeof(DateTime)
            );
            this.getPatientInfoRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetPatientInfo",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long),
                typeof(long)
            );
            this.getPatientImageRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetPatientImage",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long)
            );
            // The list ends with PatientFileOptions because GetPatientFile has that optional last
            // parameter. Its default value in the signature does not change the types listed here.
            this.getPatientFileRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetPatientFile",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long),
                typeof(long),
                typeof(long),
                typeof(DateTime),
                typeof(DateTime),
                typeof(PatientFileOptions)
            );
            this.getPatientFileEntryRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetPatientFileEntry",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long),
                typeof(long),
                typeof(PatientFileOptions)
            );
            this.getUserConfigurationInfosRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetUserConfigurationInfos",
                typeof(IServiceConnection),
                typeof(IServiceCredentials)
            );
            this.getEmployeeInfoRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetEmployeeInfo",
                typeof(IServiceConnection),
                typeof(IServiceCredentials)
            );
            this.getUserImageRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetUserImage",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long)
            );
            this.getBillingCertificatesRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetBillingCertificates",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long),
                typeof(long),
                typeof(DateTime),
                typeof(DateTime)
            );
            this.getBenefitsRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetBenefits",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long),
                typeof(DateTime),
                typeof(DateTime)
            );
            this.findPatientsRequest = base.CreateJsonRequestFromMethodAttributes(
                "FindPatients",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long),
                typeof(string)
            );
            this.getPatientFileTypesRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetPatientFileTypes",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long)
            );
            // DateTime? appears here and nowhere else because GetEmployeeRelations is the only
            // method whose date range may be left out.
            this.getEmployeeRelationsRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetEmployeeRelations",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long),
                typeof(long),
                typeof(DateTime?),
                typeof(DateTime?)
            );
            this.getTextModulesRequest = base.CreateJsonRequestFromMethodAttributes(
                "GetTextModules",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long),
                typeof(long),
                typeof(string)
            );
            // The name is "SetPatientFile", not a name taken from the field, so this template
            // carries the attributes of SetPatientFile. The last type,
            // IEnumerable<PatientFileEntry>, must match that method's items parameter.
            this.addPatientFileRequest = base.CreateJsonRequestFromMethodAttributes(
                "SetPatientFile",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(IEnumerable<PatientFileEntry>)
            );
            this.delPatientFileEntryRequest = base.CreateJsonRequestFromMethodAttributes(
                "DelPatientFileEntry",
                typeof(IServiceConnection),
                typeof(IServiceCredentials),
                typeof(long)
            );
        }

        #region WebMethods
        /// <summary>
        /// Validates the credentials against the service. Only the credential parameters are set,
        /// so the request is the template plus user data. The result is whatever
        /// Converter.JsonToValidateResponse makes of the reply.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "ValidateUser")]
        [RequestReturnValue(1, "VALIDATEUSER", typeof(bool ))]
        [RequestParameter(1, "Username", typeof(string ), Required.Always)]
        [RequestParameter(1, "Password", typeof(string ), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string ), Required.Always)]
        public ValidateResponse ValidateUser(IServiceConnection connection, IServiceCredentials credentials)
        {
            #region Initialize
            // This Initialize block recurs in every web method. A new Response is created, and if
            // its ResponseInfo already reports Failed, the method returns at once with that info
            // and an empty result, without calling the connection. Here the early result also has
            // Valid set to false.
            Response responseInfo = new Response(); 
            if (responseInfo.ResponseInfo.Failed)
                return new ValidateResponse() { ResponseInfo = responseInfo.ResponseInfo, Valid = false, };
            #endregion Initialize

            // clone the original json object and set user parameters
            var request = this.validateUserRequest.Copy();
            // The credentials go onto the copy, never onto the shared template. Later calls with
            // other credentials therefore start from the same clean request.
            base.SetCredentialParameters(request, credentials);
            // SendCommand receives the whole request as JSON text, and its reply is handed
            // straight to the converter. Unlike the calls that return dated records, no
            // ServerTimeZone is passed here.
            return Converter.JsonToValidateResponse(connection.SendCommand(request.ToJSONString()));
        }

        /// <summary>
        /// Same shape as ValidateUser: only credentials are sent. On the early-return path
        /// Practices is null, so callers should check ResponseInfo before reading the list.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "Practices")]
        [RequestReturnValue(1, "PRACTICES", typeof(Practice[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        public PracticesResponse GetPractices(IServiceConnection connection, IServiceCredentials credentials)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new PracticesResponse() { ResponseInfo = responseInfo.ResponseInfo, Practices = null, };
            #endregion Initialize

            var request = this.getPracticesRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            return Converter.JsonToPracticesResponse(connection.SendCommand(request.ToJSONString()));
        }

        /// <summary>
        /// Lists waiting lists for one practice over a date range. ConfigurationId is marked
        /// AllowNull, so a caller may leave it out; Datefrom and Dateto are required and are always
        /// sent as formatted dates.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "WaitingLists")]
        [RequestReturnValue(1, "WAITINGLISTS", typeof(WaitingList[]))]
        [RequestParameter(1, "Username", typeof(string ), Required.Always)]
        [RequestParameter(1, "Password", typeof(string ), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string ), Required.Always)]
        [RequestParameter(1, "PracticeId", typeof(long), Required.Always)]
        [RequestParameter(1, "ConfigurationId", typeof(long), Required.AllowNull)]
        [RequestParameter(1, "Datefrom", typeof(DateTime), Required.Always)]
        [RequestParameter(1, "Dateto", typeof(DateTime), Required.Always)]
        public WaitingListsResponse GetWaitingLists(IServiceConnection connection, IServiceCredentials credentials,
            long practiceId, long? configurationId, DateTime from, DateTime to)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new WaitingListsResponse() { ResponseInfo = responseInfo.ResponseInfo, WaitingLists = null, };
            #endregion Initialize

            var request = this.getWaitingListsRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["PracticeId"] = practiceId;
            // A null configurationId is stored as it is, so the request carries JSON null for
            // ConfigurationId rather than omitting the key.
            request.PARAMETER["ConfigurationId"] = configurationId;
            // Each date is converted with the connection's ServerTimeZone and
            // OutgoingDateTimeHandling first and only then cut to yyyyMMdd. Doing it the other way
            // round could give a different day, because a time close to midnight can fall on the
            // neighbouring date in the server's zone.
            request.PARAMETER["Datefrom"] = FormatDate(Time.ConvertTime(from, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            request.PARAMETER["Dateto"] = FormatDate(Time.ConvertTime(to, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            // The reply for the list overview is parsed without the server time zone. The item
            // calls below pass it to their converters.
            return Converter.JsonToWaitingListsResponse(connection.SendCommand(request.ToJSONString()));
        }

        /// <summary>
        /// Fetches the entries of one waiting list within the date range. Unlike GetWaitingLists,
        /// no practice or configuration is sent, because the list id alone selects the data.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "WaitingListItems")]
        [RequestReturnValue(1, "WAITINGLISTITEMS", typeof(WaitingListItem[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "WaitingListId", typeof(long), Required.Always)]
        [RequestParameter(1, "Datefrom", typeof(DateTime), Required.Always)]
        [RequestParameter(1, "Dateto", typeof(DateTime), Required.Always)]
        public WaitingListItemsResponse GetWaitingListItems(IServiceConnection connection, IServiceCredentials credentials,
            long waitingListId, DateTime from, DateTime to)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new WaitingListItemsResponse() { ResponseInfo = responseInfo.ResponseInfo, WaitingListItems = null, };
            #endregion Initialize

            var request = this.getWaitingListItemsRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["WaitingListId"] = waitingListId;
            request.PARAMETER["Datefrom"] = FormatDate(Time.ConvertTime(from, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            request.PARAMETER["Dateto"] = FormatDate(Time.ConvertTime(to, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            // The converter here also receives connection.ServerTimeZone, the same zone used for
            // the outgoing dates, so both directions use one zone.
            return Converter.JsonToWaitingListItemsResponse(connection.SendCommand(request.ToJSONString()), connection.ServerTimeZone);
        }

        /// <summary>
        /// Mirrors GetWaitingLists parameter for parameter; only the template, the return attribute
        /// and the converter differ. A change to the date handling there should be repeated here.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "RecallLists")]
        [RequestReturnValue(1, "RECALLLISTS", typeof(RecallList[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "PracticeId", typeof(long), Required.Always)]
        [RequestParameter(1, "ConfigurationId", typeof(long), Required.AllowNull)]
        [RequestParameter(1, "Datefrom", typeof(DateTime), Required.Always)]
        [RequestParameter(1, "Dateto", typeof(DateTime), Required.Always)]
        public RecallListsResponse GetRecallLists(IServiceConnection connection, IServiceCredentials credentials,
            long practiceId, long? configurationId, DateTime from, DateTime to)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new RecallListsResponse() { ResponseInfo = responseInfo.ResponseInfo, RecallLists = null, };
            #endregion Initialize

            var request = this.getRecallListsRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["PracticeId"] = practiceId;
            request.PARAMETER["ConfigurationId"] = configurationId;
            request.PARAMETER["Datefrom"] = FormatDate(Time.ConvertTime(from, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            request.PARAMETER["Dateto"] = FormatDate(Time.ConvertTime(to, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            return Converter.JsonToRecallListsResponse(connection.SendCommand(request.ToJSONString()));
        }

        /// <summary>
        /// Mirrors GetWaitingListItems, with RecallListId as the key. The reply is converted with
        /// the server time zone.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "RecallListItems")]
        [RequestReturnValue(1, "RECALLLISTITEMS", typeof(RecallListItem[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "RecallListId", typeof(long), Required.Always)]
        [RequestParameter(1, "Datefrom", typeof(DateTime), Required.Always)]
        [RequestParameter(1, "Dateto", typeof(DateTime), Required.Always)]
        public RecallListItemsResponse GetRecallListItems(IServiceConnection connection, IServiceCredentials credentials,
            long recallListId, DateTime from, DateTime to)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new RecallListItemsResponse() { ResponseInfo = responseInfo.ResponseInfo, RecallListItems = null, };
            #endregion Initialize

            var request = this.getRecallListItemsRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["RecallListId"] = recallListId;
            request.PARAMETER["Datefrom"] = FormatDate(Time.ConvertTime(from, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            request.PARAMETER["Dateto"] = FormatDate(Time.ConvertTime(to, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            return Converter.JsonToRecallListItemsResponse(connection.SendCommand(request.ToJSONString()), connection.ServerTimeZone);
        }

        /// <summary>
        /// Same pattern as GetWaitingLists and GetRecallLists for appointment lists: practice,
        /// optional configuration and a required date range.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "AppointmentLists")]
        [RequestReturnValue(1, "APPOINTMENTLISTS", typeof(AppointmentList[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "PracticeId", typeof(long), Required.Always)]
        [RequestParameter(1, "ConfigurationId", typeof(long), Required.AllowNull)]
        [RequestParameter(1, "Datefrom", typeof(DateTime), Required.Always)]
        [RequestParameter(1, "Dateto", typeof(DateTime), Required.Always)]
        public AppointmentListsResponse GetAppointmentLists(IServiceConnection connection, IServiceCredentials credentials,
            long practiceId, long? configurationId, DateTime from, DateTime to)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new AppointmentListsResponse() { ResponseInfo = responseInfo.ResponseInfo, AppointmentLists = null, };
            #endregion Initialize

            var request = this.getAppointmentListsRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["PracticeId"] = practiceId;
            request.PARAMETER["ConfigurationId"] = configurationId;
            request.PARAMETER["Datefrom"] = FormatDate(Time.ConvertTime(from, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            request.PARAMETER["Dateto"] = FormatDate(Time.ConvertTime(to, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            return Converter.JsonToAppointmentListsResponse(connection.SendCommand(request.ToJSONString()));
        }

        /// <summary>
        /// Returns the entries of one appointment list in the date range, selected by
        /// AppointmentListId alone, and converts the reply with the server time zone.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "AppointmentListItems")]
        [RequestReturnValue(1, "APPOINTMENTLISTITEMS", typeof(AppointmentListItem[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "AppointmentListId", typeof(long), Required.Always)]
        [RequestParameter(1, "Datefrom", typeof(DateTime), Required.Always)]
        [RequestParameter(1, "Dateto", typeof(DateTime), Required.Always)]
        public AppointmentListItemsResponse GetAppointmentListItems(IServiceConnection connection, IServiceCredentials credentials,
            long appointmentListId, DateTime from, DateTime to)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new AppointmentListItemsResponse() { ResponseInfo = responseInfo.ResponseInfo, AppointmentListItems = null, };
            #endregion Initialize

            var request = this.getAppointmentListItemsRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["AppointmentListId"] = appointmentListId;
            request.PARAMETER["Datefrom"] = FormatDate(Time.ConvertTime(from, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            request.PARAMETER["Dateto"] = FormatDate(Time.ConvertTime(to, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            return Converter.JsonToAppointmentListItemsResponse(connection.SendCommand(request.ToJSONString()), connection.ServerTimeZone);
        }

        /// <summary>
        /// Looks up a patient by numeric practice and patient id. The IDataService overload that
        /// takes a string identifier sits at the end of the class and never sends a request.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "Patient")]
        [RequestReturnValue(1, "PATIENT", typeof(PatientInfo))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "PracticeId", typeof(long), Required.Always)]
        [RequestParameter(1, "PatientId", typeof(long), Required.Always)]
        public PatientInfoResponse GetPatientInfo(IServiceConnection connection, IServiceCredentials credentials,
            long practiceId, long patientId)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new PatientInfoResponse() { ResponseInfo = responseInfo.ResponseInfo, Patient = null, };
            #endregion Initialize

            var request = this.getPatientInfoRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["PracticeId"] = practiceId;
            request.PARAMETER["PatientId"] = patientId;
            return Converter.JsonToPatientInfoResponse(connection.SendCommand(request.ToJSONString()), connection.ServerTimeZone);
        }

        /// <summary>
        /// Only PatientId is sent, with no practice id, so the patient id alone selects the image.
        /// On the early-return path Image is null.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "PatientImage")]
        [RequestReturnValue(1, "PATIENTIMAGE", typeof(byte[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "PatientId", typeof(long), Required.Always)]
        public PatientImageResponse GetPatientImage(IServiceConnection connection, IServiceCredentials credentials,
            long patientId)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new PatientImageResponse() { ResponseInfo = responseInfo.ResponseInfo, Image = null, };
            #endregion Initialize

            var request = this.getPatientImageRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["PatientId"] = patientId;
            return Converter.JsonToPatientImageResponse(connection.SendCommand(request.ToJSONString()));
        }

        /// <summary>
        /// Reads a patient's file for one practice, configuration and date range. The options flags
        /// fold into three request parameters: ImportantData, Attachments and Attributes. All three
        /// are always set, so with options left at None the server still receives false, "None" and
        /// false rather than missing values. Per the return attributes, the reply can hold
        /// PATIENTFILE, LONGTERMMEDICATION and IMPORTANTDATA.
        /// </summary>
        [Changelog(1)]
        [Changelog(2, "New parameter Attributes. New propertyATTRIBUTES in return value.")]
        [RequestMethod("GET", "PatientFile")]
        [RequestReturnValue(1, "PATIENTFILE", typeof(PatientFileEntry[]))]
        [RequestReturnValue(1, "LONGTERMMEDICATION", typeof(LongTermMedication[]))]
        [RequestReturnValue(1, "IMPORTANTDATA", typeof(PatientFileEntry[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "PracticeId", typeof(long), Required.Always)]
        [RequestParameter(1, "ConfigurationId", typeof(long), Required.Always)]
        [RequestParameter(1, "PatientId", typeof(long), Required.Always)]
        [RequestParameter(1, "Datefrom", typeof(DateTime), Required.Always)]
        [RequestParameter(1, "Dateto", typeof(DateTime), Required.Always)]
        [RequestParameter(1, "ImportantData", typeof(bool), Required.Always)]
        [RequestParameter(1, "Attachments", typeof(AttachmentLoadBehavior), Required.Always)]
        [RequestParameter(1, "Attributes", typeof(bool), Required.Always)]
        public PatientFileResponse GetPatientFile(IServiceConnection connection, IServiceCredentials credentials,
            long practiceId, long configurationId, long patientId, DateTime from, DateTime to, PatientFileOptions options = PatientFileOptions.None)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new PatientFileResponse() { ResponseInfo = responseInfo.ResponseInfo, PatientFileEntries = null, };
            #endregion Initialize

            var request = this.getPatientFileRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["ConfigurationId"] = configurationId;
            request.PARAMETER["PatientId"] = patientId;
            request.PARAMETER["PracticeId"] = practiceId;
            // The same convert-then-format step as the list calls, so a change to date handling
            // must be made in all of them.
            request.PARAMETER["Datefrom"] = FormatDate(Time.ConvertTime(from, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            request.PARAMETER["Dateto"] = FormatDate(Time.ConvertTime(to, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));

            // The value is true only when the ImportantData flag is set in options; otherwise it
            // is an explicit false.
            request.PARAMETER["ImportantData"] = options.HasFlag(PatientFileOptions.ImportantData);

            // The flags are checked from most to least complete, so when both AttachmentsComplete
            // and AttachmentHeaders are set, Full wins. For example, AttachmentHeaders |
            // Attributes gives "Headers" and Attributes true. ToString sends the enum member's
            // name, not its number.
            if (options.HasFlag(PatientFileOptions.AttachmentsComplete))
                request.PARAMETER["Attachments"] = AttachmentLoadBehavior.Full.ToString();
            else if (options.HasFlag(PatientFileOptions.AttachmentHeaders))
                request.PARAMETER["Attachments"] = AttachmentLoadBehavior.Headers.ToString();
            else
                request.PARAMETER["Attachments"] = AttachmentLoadBehavior.None.ToString();

            // Written as an explicit true or false so the parameter is present in every request,
            // matching its Required.Always attribute.
            if (options.HasFlag(PatientFileOptions.Attributes))
                request.PARAMETER["Attributes"] = true;
            else
                request.PARAMETER["Attributes"] = false;

            return Converter.JsonToPatientFileResponse(connection.SendCommand(request.ToJSONString()), connection.ServerTimeZone);
        }

        /// <summary>
        /// Reads a single patient-file entry by its id within one configuration and returns the
        /// same PatientFileResponse shape as GetPatientFile. The options mapping below is a copy of
        /// the one in GetPatientFile, so both must change together. Attributes is marked version 2
        /// here but version 1 in GetPatientFile.
        /// </summary>
        [Changelog(1)]
        [Changelog(2, "New parameter Attributes.")]
        [RequestMethod("GET", "PatientFileEntry")]
        [RequestReturnValue(1, "PATIENTFILE", typeof(PatientFileEntry[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "PatientFileEntryId", typeof(long), Required.Always)]
        [RequestParameter(1, "ConfigurationId", typeof(long), Required.Always)]
        [RequestParameter(1, "ImportantData", typeof(bool), Required.Always)]
        [RequestParameter(1, "Attachments", typeof(AttachmentLoadBehavior), Required.Always)]
        [RequestParameter(2, "Attributes", typeof(bool), Required.Always)]
        public PatientFileResponse GetPatientFileEntry(IServiceConnection connection, IServiceCredentials credentials,
            long patientFileEntryId, long configurationId, PatientFileOptions options = PatientFileOptions.None)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new PatientFileResponse() { ResponseInfo = responseInfo.ResponseInfo, PatientFileEntries = null, };
            #endregion Initialize

            var request = this.getPatientFileEntryRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["PatientFileEntryId"] = patientFileEntryId;
            request.PARAMETER["ConfigurationId"] = configurationId;

            request.PARAMETER["ImportantData"] = options.HasFlag(PatientFileOptions.ImportantData);

            // As in GetPatientFile, Full takes precedence over Headers, and None is sent when
            // neither attachment flag is set.
            if (options.HasFlag(PatientFileOptions.AttachmentsComplete))
                request.PARAMETER["Attachments"] = AttachmentLoadBehavior.Full.ToString();
            else if (options.HasFlag(PatientFileOptions.AttachmentHeaders))
                request.PARAMETER["Attachments"] = AttachmentLoadBehavior.Headers.ToString();
            else
                request.PARAMETER["Attachments"] = AttachmentLoadBehavior.None.ToString();

            if (options.HasFlag(PatientFileOptions.Attributes))
                request.PARAMETER["Attributes"] = true;
            else
                request.PARAMETER["Attributes"] = false;

            return Converter.JsonToPatientFileResponse(connection.SendCommand(request.ToJSONString()), connection.ServerTimeZone);
        }

        /// <summary>
        /// Deletes one patient-file entry. Only the credentials and PatientFileEntryId are sent,
        /// and the reply goes through the generic Converter.JsonToResponse, so the caller gets a
        /// plain Response with no entry data.
        /// </summary>
        [Changelog(2)]
        [RequestMethod("DEL", "PatientFileEntry")]
        [RequestReturnValue(2, "PATIENTFILE", typeof(void))]
        [RequestParameter(2, "Username", typeof(string), Required.Always)]
        [RequestParameter(2, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(2, "PatientFileEntryId", typeof(long), Required.Always)]
        public Response DelPatientFileEntry(IServiceConnection connection, IServiceCredentials credentials, long patientFileEntryId)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new PatientFileResponse() { ResponseInfo = responseInfo.ResponseInfo, PatientFileEntries = null, };
            #endregion Initialize

            var request = this.delPatientFileEntryRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["PatientFileEntryId"] = patientFileEntryId;
            return Converter.JsonToResponse(connection.SendCommand(request.ToJSONString()));
        }

        /// <summary>
        /// Writes patient-file entries. Converter.PatientFileToJson serializes the items with the
        /// server time zone and outgoing date handling, the same settings used for query dates.
        /// Zero IDs are then replaced by null before sending. The reply is parsed as a
        /// PatientFileResponse, and on the early-return path PatientFileEntries is left unset.
        /// </summary>
        [Changelog(2)]
        [RequestMethod("SET", "PatientFile")]
        [RequestReturnValue(2, "PATIENTFILE", typeof(PatientFileEntry[]))]
        [RequestParameter(2, "Username", typeof(string), Required.Always)]
        [RequestParameter(2, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(2, "PATIENTFILE", typeof(PatientFileEntry[]), Required.Always)]
        public PatientFileResponse SetPatientFile(IServiceConnection connection, IServiceCredentials credentials,
            IEnumerable<PatientFileEntry> items)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new PatientFileResponse() { ResponseInfo = responseInfo.ResponseInfo };
            #endregion Initialize

            var request = this.addPatientFileRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            // Each element of pfe is treated below as a JObject with an "ID" value, so the
            // converter must produce one object per entry.
            var pfe = Converter.PatientFileToJson(items, connection.ServerTimeZone, connection.OutgoingDateTimeHandling);
            request.PARAMETER["PATIENTFILE"] = pfe;

            // set id to null for new entries
            foreach (var entry in pfe)
            {
                var jobj = entry as JObject;
                long id;
                // An ID whose text parses as the number 0 becomes JSON null. For example, ID 0
                // becomes null, ID 17 is kept, and an ID whose text is not a whole number is left
                // as it is.
                if (long.TryParse(((JValue)jobj["ID"]).Value.ToString(), out id) && id == 0)
                    jobj["ID"] = null;
            }
            // The reply is converted with the server time zone, as for the read calls on the
            // patient file.
            return Converter.JsonToPatientFileResponse(connection.SendCommand(request.ToJSONString()), connection.ServerTimeZone);
        }

        /// <summary>
        /// Sends only credentials and returns the user configurations. Per the Remarks, the ids
        /// returned are the values other calls expect as ConfigurationId, so callers would fetch
        /// these before GetPatientFile, GetPatientFileTypes or GetTextModules.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "EmployeeConfiguration", Remarks = "Different things (like data representation and text modules) " + 
            "depend on user configurations. Not all systems support user configurations. In this case, it is recommended to " + 
            "return a single record (with ID=0/NAME=Default for example) and always refer to this id in all other entities where it is needed.")]
        [RequestReturnValue(1, "EMPLOYEECONFIGURATION", typeof(UserConfigurationInfo[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        public UserConfigurationInfoResponse GetUserConfigurationInfos(IServiceConnection connection, IServiceCredentials credentials)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new UserConfigurationInfoResponse() { ResponseInfo = responseInfo.ResponseInfo, UserConfigurations = null, };
            #endregion Initialize

            var request = this.getUserConfigurationInfosRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            return Converter.JsonToUserConfigurationInfoResponse(connection.SendCommand(request.ToJSONString()));
        }

        /// <summary>
        /// The request names no employee, so which employee is returned depends only on the
        /// credentials. The reply is converted with the server time zone.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "EmployeeInfo")]
        [RequestReturnValue(1, "EMPLOYEEINFO", typeof(EmployeeInfo))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        public EmployeeInfoResponse GetEmployeeInfo(IServiceConnection connection, IServiceCredentials credentials)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new EmployeeInfoResponse() { ResponseInfo = responseInfo.ResponseInfo, EmployeeInfo = null, };
            #endregion Initialize

            var request = this.getEmployeeInfoRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            return Converter.JsonToEmployeeInfoResponse(connection.SendCommand(request.ToJSONString()), connection.ServerTimeZone);
        }

        /// <summary>
        /// The method parameter userId is sent under the name EmployeeId, matching the
        /// RequestParameter attribute rather than the C# name.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "EmployeeImage")]
        [RequestReturnValue(1, "EMPLOYEEIMAGE", typeof(byte[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "EmployeeId", typeof(long), Required.Always)]
        public UserImageResponse GetUserImage(IServiceConnection connection, IServiceCredentials credentials,
            long userId)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new UserImageResponse() { ResponseInfo = responseInfo.ResponseInfo, Image = null, };
            #endregion Initialize

            var request = this.getUserImageRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["EmployeeId"] = userId;
            return Converter.JsonToUserImageResponse(connection.SendCommand(request.ToJSONString()));
        }

        /// <summary>
        /// Fetches billing certificates for one patient in one practice over a date range. The
        /// dates are converted and formatted the same way as in the list calls, and the reply uses
        /// the server time zone.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "BillingCertificates")]
        [RequestReturnValue(1, "BILLINGCERTIFICATES", typeof(BillingCertificate[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "PracticeId", typeof(long), Required.Always)]
        [RequestParameter(1, "PatientId", typeof(long), Required.Always)]
        [RequestParameter(1, "Datefrom", typeof(DateTime), Required.Always)]
        [RequestParameter(1, "Dateto", typeof(DateTime), Required.Always)]
        public BillingCertificatesResponse GetBillingCertificates(IServiceConnection connection, IServiceCredentials credentials,
            long practiceId, long patientId, DateTime from, DateTime to)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new BillingCertificatesResponse() { ResponseInfo = responseInfo.ResponseInfo, BillingCertificates = null, };
            #endregion Initialize

            var request = this.getBillingCertificatesRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["PracticeId"] = practiceId;
            request.PARAMETER["PatientId"] = patientId;
            request.PARAMETER["Datefrom"] = FormatDate(Time.ConvertTime(from, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            request.PARAMETER["Dateto"] = FormatDate(Time.ConvertTime(to, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            return Converter.JsonToBillingCertificatesResponse(connection.SendCommand(request.ToJSONString()), connection.ServerTimeZone);
        }

        /// <summary>
        /// Unlike GetBillingCertificates, no patient id is sent: benefits are selected by practice
        /// and date range only.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "Benefits")]
        [RequestReturnValue(1, "BENEFITS", typeof(Benefit[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "PracticeId", typeof(long), Required.Always)]
        [RequestParameter(1, "Datefrom", typeof(DateTime), Required.Always)]
        [RequestParameter(1, "Dateto", typeof(DateTime), Required.Always)]
        public BenefitsResponse GetBenefits(IServiceConnection connection, IServiceCredentials credentials,
            long practiceId, DateTime from, DateTime to)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new BenefitsResponse() { ResponseInfo = responseInfo.ResponseInfo, Benefits = null, };
            #endregion Initialize

            var request = this.getBenefitsRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["PracticeId"] = practiceId;
            request.PARAMETER["Datefrom"] = FormatDate(Time.ConvertTime(from, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            request.PARAMETER["Dateto"] = FormatDate(Time.ConvertTime(to, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            return Converter.JsonToBenefitsResponse(connection.SendCommand(request.ToJSONString()), connection.ServerTimeZone);
        }

        /// <summary>
        /// searchText is sent unchanged, with no trimming or null check, although its attribute
        /// marks it Required.Always. Matches come back as PatientTag entries converted with the
        /// server time zone.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "PatientSearch")]
        [RequestReturnValue(1, "PATIENTSEARCH", typeof(PatientTag[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "PracticeId", typeof(long), Required.Always)]
        [RequestParameter(1, "SearchText", typeof(string), Required.Always)]
        public PatientSearchResponse FindPatients(IServiceConnection connection, IServiceCredentials credentials,
            long practiceId, string searchText)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new PatientSearchResponse() { ResponseInfo = responseInfo.ResponseInfo, PatientTags = null, };
            #endregion Initialize

            var request = this.findPatientsRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["PracticeId"] = practiceId;
            request.PARAMETER["SearchText"] = searchText;
            return Converter.JsonToPatientSearchResponse(connection.SendCommand(request.ToJSONString()), connection.ServerTimeZone);
        }

        /// <summary>
        /// Registers a device with the service. It is the only call that takes no
        /// IServiceCredentials and never calls SetCredentialParameters. The request therefore holds
        /// just DeviceId, DeviceName and ModuleId. Since version 2 the reply also lists
        /// SUPPORTEDAPIS.
        /// </summary>
        [Changelog(1)]
        [Changelog(2, "New property SUPPORTEDAPIS in return value.")]
        [RequestMethod("GET", "Activation")]
        [RequestReturnValue(1, "ACTIVATION", typeof(Activation[]))]
        [RequestReturnValue(2, "SUPPORTEDAPIS", typeof(ApiInfo[]))]
        [RequestParameter(1, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "DeviceName", typeof(string), Required.Always)]
        [RequestParameter(1, "ModuleId", typeof(string), Required.Always)]
        public ActivateResponse Activate(IServiceConnection connection, string deviceId, string deviceName, params string[] moduleIds)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new ActivateResponse() { ResponseInfo = responseInfo.ResponseInfo, };
            #endregion Initialize

            var request = this.activateRequest.Copy();
            request.PARAMETER["DeviceId"] = deviceId;
            request.PARAMETER["DeviceName"] = deviceName;
            // The module ids are joined with commas into one string. For example, "A" and "B" give
            // "A,B", one id gives itself, and no ids give an empty string. A null array passed
            // explicitly makes string.Join throw ArgumentNullException.
            request.PARAMETER["ModuleId"] = string.Join(",", moduleIds);
            return Converter.JsonToActivateResponse(connection.SendCommand(request.ToJSONString()));
        }

        /// <summary>
        /// Returns the patient-file types defined for one configuration. The reply is parsed
        /// without the server time zone.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "PatientFileTypes")]
        [RequestReturnValue(1, "PATIENTFILETYPES", typeof(PatientFileType[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "ConfigurationId", typeof(long), Required.Always)]
        public PatientFileTypesResponse GetPatientFileTypes(IServiceConnection connection, IServiceCredentials credentials, long configurationId)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new PatientFileTypesResponse() { ResponseInfo = responseInfo.ResponseInfo, PatientFileTypes = null, };
            #endregion Initialize

            var request = this.getPatientFileTypesRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["ConfigurationId"] = configurationId;
            return Converter.JsonToPatientFileTypesResponse(connection.SendCommand(request.ToJSONString()));
        }

        /// <summary>
        /// The only web method whose date range is optional. Both dates are marked version 2 and
        /// AllowNull, while EmployeeId and PracticeId are always required.
        /// </summary>
        [Changelog(1)]
        [RequestMethod("GET", "EmployeeRelations")]
        [RequestReturnValue(1, "EMPLOYEERELATIONS", typeof(EmployeeInfo[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "EmployeeId", typeof(long), Required.Always)]
        [RequestParameter(1, "PracticeId", typeof(long), Required.Always)]
        [RequestParameter(2, "Datefrom", typeof(DateTime), Required.AllowNull)]
        [RequestParameter(2, "Dateto", typeof(DateTime), Required.AllowNull)]
        public EmployeeRelationsResponse GetEmployeeRelations(IServiceConnection connection, IServiceCredentials credentials,
            long employeeId, long practiceId, DateTime? from, DateTime? to)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new EmployeeRelationsResponse() { ResponseInfo = responseInfo.ResponseInfo, EmployeeRelations = null, };
            #endregion Initialize

            var request = this.getEmployeeRelationsRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["EmployeeId"] = employeeId;
            request.PARAMETER["PracticeId"] = practiceId;
            // A null date is sent as JSON null, not as the empty string FormatDate would return.
            // For example, a null from with a set to gives Datefrom null and Dateto as eight
            // digits.
            request.PARAMETER["Datefrom"] = from == null ? null : FormatDate(Time.ConvertTime(from.Value, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            request.PARAMETER["Dateto"] = to == null ? null : FormatDate(Time.ConvertTime(to.Value, connection.ServerTimeZone, connection.OutgoingDateTimeHandling));
            return Converter.JsonToEmployeeRelationsResponse(connection.SendCommand(request.ToJSONString()), connection.ServerTimeZone);
        }

        /// <summary>
        /// Returns text modules for a practice and configuration. typeFilter is sent as Types and
        /// may be null, as its AllowNull attribute permits. The reply is parsed without the server
        /// time zone.
        /// </summary>
        [Changelog(2)]
        [RequestMethod("GET", "TextModules", Remarks = "A text-module is a text, identified by a code, that can be inserted into an patient-file entry by typing the code. It contains predefined text for common use and helps the user to easely enter long text." + "\n\n" +
            "Not all systems support this feature. In this case, just return an empty array.")]
        [RequestReturnValue(2, "TEXTMODULES", typeof(TextModule[]))]
        [RequestParameter(2, "Username", typeof(string), Required.Always)]
        [RequestParameter(2, "Password", typeof(string), Required.Always)]
        [RequestParameter(2, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(2, "PracticeId", typeof(long), Required.Always)]
        [RequestParameter(2, "ConfigurationId", typeof(long), Required.Always)]
        [RequestParameter(2, "Types", typeof(string), Required.AllowNull)]
        public TextModulesResponse GetTextModules(IServiceConnection connection, IServiceCredentials credentials,
            long practiceId, long configurationId, string typeFilter)
        {
            #region Initialize
            Response responseInfo = new Response();
            if (responseInfo.ResponseInfo.Failed)
                return new TextModulesResponse() { ResponseInfo = responseInfo.ResponseInfo, TextModules = null, };
            #endregion Initialize

            var request = this.getTextModulesRequest.Copy();
            base.SetCredentialParameters(request, credentials);
            request.PARAMETER["PracticeId"] = practiceId;
            request.PARAMETER["ConfigurationId"] = configurationId;
            request.PARAMETER["Types"] = typeFilter;
            return Converter.JsonToTextModulesResponse(connection.SendCommand(request.ToJSONString()));
        }
        #endregion webmethods

        #region IDataService
        /// <summary>
        /// Lookup by a string patient identifier is required by IDataService but not offered here.
        /// It throws NotSupportedException before using any argument, so callers must use the
        /// overload with numeric practice and patient ids.
        /// </summary>
        public PatientInfoResponse GetPatientInfo(IServiceConnection connection, IServiceCredentials credentials,
            long practiceId, string globalPatientIdentifier)
        {
            throw new NotSupportedException();
        }
        #endregion IDataService
    }
}
