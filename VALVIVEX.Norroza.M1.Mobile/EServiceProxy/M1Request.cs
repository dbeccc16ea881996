/*
 * Describes one request as a method name, an execution mode and a keyed parameter bag, and
 * serializes the whole object with Json.NET. The constants give the two execution modes and the
 * keys used in PARAMETER. The dictionary uses the default case-sensitive comparer, so a key
 * written by hand must match these spellings exactly, including the all-capitals PATIENTFILE.
 */
namespace EServiceProxy
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class M1Request
    {
        public const string EXECMODE_GET = "GET";

        public const string EXECMODE_SET = "SET";
        
        public const string PARAM_USERNAME = "Username";
        public const string PARAM_PASSWORD = "Password";
        public const string PARAM_DATE_FROM = "Datefrom";
        public const string PARAM_DATE_TO = "Dateto";

        public const string PARAM_PRACTICE_ID = "PracticeId";
        public const string PARAM_PATIENT_ID = "PatientId";
        public const string PARAM_EMPLOYEE_ID = "EmployeeId";
        public const string PARAM_WAITINGLIST_ID = "WaitingListId";
        public const string PARAM_RECALLLIST_ID = "RecallListId";
        public const string PARAM_APPOINTMENTLIST_ID = "AppointmentListId";
        public const string PARAM_CONFIGURATION_ID = "ConfigurationId";
        public const string PARAM_SEARCHTEXT = "SearchText";
        public const string PARAM_DEVICEID = "DeviceId";
        public const string PARAM_DEVICENAME = "DeviceName";
        public const string PARAM_MODULEID = "ModuleId";
        public const string PARAM_IMPORTANT_DATA = "ImportantData";
        public const string PARAM_PATIENTFILE = "PATIENTFILE";
        public const string PARAM_TYPES = "Types";

        public string Method { get; set; }
        public string Execmode { get; set; }
        /// <summary>
        /// Values are typed as object, so any Json.NET-serializable value can be stored and is
        /// written nested under PARAMETER.
        /// </summary>
        public Dictionary<string, object> PARAMETER { get; set; }

        public string ToJSONString()
        {
            // Only the instance properties Method, Execmode and PARAMETER are written; the const
            // fields are static and never appear in the output.
            return JsonConvert.SerializeObject(this);
        }

        public M1Request()
        {
            // Ensures PARAMETER is never null after construction, so callers can add entries
            // immediately. The two-argument constructor chains here first.
            PARAMETER = new Dictionary<string, object>();
        }

        public M1Request(string execmode, string method)
            : this()
        {
            Execmode = execmode;
            Method = method;
        }
    }
}
