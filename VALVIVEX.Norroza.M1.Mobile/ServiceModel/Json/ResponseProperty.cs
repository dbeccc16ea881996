namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel.Json
{
    /// <summary>
    /// This class contains the names of the various response-subobjects.
    /// </summary>

    public static class ResponseProperty
    {
        /// <summary>
        /// R300 "Validate user"
        /// </summary>

        public const string ValidateUser = "VALIDATEUSER";

        /// <summary>
        /// R301 "Transmit Practices"
        /// </summary>

        public const string Practices = "PRACTICES";

        /// <summary>
        /// R343 "Transmit Waitinglist Overview" (GetWaitingLists)
        /// </summary>

        public const string WaitingLists = "WAITINGLISTS";

        /// <summary>
        /// R344 "Transmit Waitinglist Items" (GetWaitingListItems)
        /// </summary>

        public const string WaitingListItems = "WAITINGLISTITEMS";

        /// <summary>
        /// R343 "Transmit Waitinglist Overview" (GetRecallLists)
        /// </summary>

        public const string RecallLists = "RECALLLISTS";

        /// <summary>
        /// R344 "Transmit Waitinglist Items" (GetRecallListitems)
        /// </summary>

        public const string RecallListItems = "RECALLLISTITEMS";

        /// <summary>
        /// R345 "Transmit Appointmentlist Overview" (GetAppointmentLists)
        /// </summary>

        public const string AppointmentLists = "APPOINTMENTLISTS";

        /// <summary>
        /// R346 "Transmit Appointmentlist Items" (GetAppointmentListItems)
        /// </summary>

        public const string AppointmentListItems = "APPOINTMENTLISTITEMS";

        /// <summary>
        /// Unspecified
        /// </summary>

        public const string Attributes = "ATTRIBUTES";

        /// <summary>
        /// R340 "Transmit Patient" (GetPatientInfo)
        /// </summary>

        public const string Patient = "PATIENT";

        /// <summary>
        /// R341 "Transmit Patient Image" (GetPatientImage)
        /// </summary>

        public const string PatientImage = "PATIENTIMAGE";

        /// <summary>
        /// R342 "Transmit User Image" (GetPatient) / SetPatient (SetPatientFile
        /// </summary>

        public const string PatientFile = "PATIENTFILE";

        /// <summary>
        /// R302 "Transmit User Configurations" (GetUserConfigurationInfo)
        /// </summary>

        public const string EmployeeConfiguration = "EMPLOYEECONFIGURATION";

        /// <summary>
        /// R316 "Transmit User" (GetEmployeeInfo)
        /// </summary>

        public const string EmployeeInfo = "EMPLOYEEINFO";

        /// <summary>
        /// R317 "Transmit User Image" (GetUserImage)
        /// </summary>

        public const string EmployeeImage = "EMPLOYEEIMAGE";

        /// <summary>
        /// R321 "Transmit billing certificate" (GetBillingCertificates)
        /// </summary>

        public const string BillingCertificates = "BILLINGCERTIFICATES";

        /// <summary>
        /// R331 "Transmit Benefits" (GetBenefits)
        /// </summary>

        public const string Benefits = "BENEFITS";

        /// <summary>
        /// R332 "Transmit search results" (Find patient)
        /// </summary>

        public const string PatientSearch = "PATIENTSEARCH";

        /// <summary>
        /// Unspecified
        /// </summary>

        public const string Activation = "ACTIVATION";

        /// <summary>
        /// Unspecified
        /// </summary>

        public const string PatientFileTypes = "PATIENTFILETYPES";

        /// <summary>
        /// R334 "Employee Relations Transmit"
        /// Version 5 "Transmit Kassen/Org beziehungen"
        /// </summary>

        public const string EmployeeRelations = "EMPLOYEERELATIONS";

        /// <summary>
        /// R311 "Transmit Textmodules"
        /// </summary>
        public const string TextModules = "TEXTMODULES";

        /// <summary>
        /// Unspecified
        /// </summary>

        public const string ImportantData = "IMPORTANTDATA";

        /// <summary>
        /// Unspecified
        /// </summary>

        public const string LongTermMedication = "LONGTERMMEDICATION";

        /// <summary>
        /// R347 "Transmit supported APIs" (GetSupportedApis)
        /// </summary>

        public const string SupportedApis = "SUPPORTEDAPIS";

        /// <summary>
        /// R400 "Transmit Statisticdata"
        /// </summary>

        public const string StatisticData = "STATISTICDATA";

        /// <summary>
        /// R399 "Transmit indexes and structures for the statistics"
        /// </summary>

        public const string Statistics =  "STATISTICS";
    }
}
