using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels
{
    /// <summary>
    /// ApplicationContext, stores session information.
    /// </summary>
    public abstract class ApplicationContext : IApplicationContext
    {
        public abstract DateTime Now { get; }

        /// <summary>
        /// The constructor resets the session, so a new context starts with an empty CurrentPatient
        /// and an Unknown activation state for every module.
        /// </summary>
        public ApplicationContext()
        {
            this.ClearSession();
        }

        #region security, credentials

        /// <summary>
        /// Every ApplicationModule value has an entry after ResetActivationStates, so lookups of
        /// enum members normally find a key.
        /// </summary>
        private Dictionary<ApplicationModule, ActivationState> 
            licenseInfos = new Dictionary<ApplicationModule, ActivationState>();

        /// <summary>
        /// login state
        /// This is only true after the user logged in for the first time after login inside the application.
        /// </summary>
        public bool IsAuthenticated { get; set; }

        /// <summary>
        /// Clears the session, so the user is logged off and all session data is reset.
        /// </summary>
        public virtual void ClearSession()
        {
            this.IsAuthenticated = false;
            this.Password = null;
            this.UserInfo = null;
            this.SelectedPractice = null;
            this.SelectedEstablishment = null;
            this.PatientFileTypes = null;
            this.RelatedPhysicians = null;
            // CurrentPatient is reset to an empty PatientData rather than null, so views can write
            // GlobalPatient.Patient without a null check. User, DeviceId and ConfigurationId are
            // kept across a reset.
            this.CurrentPatient = new PatientData();
            this.TextModules = null;
            this.ResetActivationStates();
        }

        /// <summary>
        /// Returns the module ID of an application module.
        /// </summary>
        /// <param name="module">module index number</param>
        /// <returns>a module ID to be sent to the server</returns>
        public string GetModuleId(ApplicationModule module)
        {
            // The numeric enum value is sent as text, e.g. a module with value 3 gives "3".
            return ((int)module).ToString();
        }

        public string Password { get; set; }
        public string User { get; set; }
        public string DeviceId { get; set; }

        public EmployeeInfo UserInfo { get; set; }

        public IEnumerable<EmployeeInfo> RelatedPhysicians { get; set; }

        /// <summary>
        /// The selected user configuration.
        /// </summary>
        public long ConfigurationId { get; set; }

        /// <summary>
        /// The currently selected practice, i.e. the practice the selected establishment belongs to.
        /// </summary>
        public Practice SelectedPractice { get; set; }

        /// <summary>
        /// The currently selected establishment, e.g. praxis IHK in Berlin, department 1.Stock.
        /// </summary>
        public Practice SelectedEstablishment { get; set; }

        /// <summary>
        /// The current selected patient details.
        /// </summary>
        public IPatientData CurrentPatient { get; set; }

        /// <summary>
        /// Current patient's text modules (available and additional ones)
        /// </summary>
        public IEnumerable<TextModule> TextModules { get; set; }

        /// <summary>
        /// Current patient's available filetypes
        /// </summary>
        public IEnumerable<PatientFileType> PatientFileTypes { get; set; }

        /// <summary>
        /// Current patient's available filetypes, which are flagged for documentation, ordered by type
        /// </summary>
        public IEnumerable<PatientFileType> DocumentationFileTypes
        {
            get
            {
                // Null means the file types were never loaded, which is not the same as an empty
                // list.
                if (this.PatientFileTypes == null)
                    return null;
                // ToArray takes a snapshot on each get, so an array already handed out does not
                // follow later changes to PatientFileTypes.
                return this.PatientFileTypes.Where(x => x.Documentation).OrderBy(x => x.Type).ToArray();
            }
        }

        #endregion

        /// <summary>
        /// Returns a standard credentials object, created from Login- and Device-ID and the password.
        /// </summary>
        /// <returns></returns>
        public IServiceCredentials GetServiceCredentials()
        {
            // A new object is built on every call from the current values, so later changes to the
            // context do not alter credentials already returned.
            return new ServiceCredentials()
            {
                DeviceId = this.DeviceId,
                Password = this.Password,
                User = this.User,
            };
        }

        public ActivationState GetActivationState(ApplicationModule module)
        {
            // Modules with no entry, such as a value set outside the enum, report Unknown instead
            // of throwing.
            if (this.licenseInfos.ContainsKey(module))
                return this.licenseInfos[module];
            return ActivationState.Unknown;
        }

        public void SetActivationState(ApplicationModule module, ActivationState state)
        {
            // The indexer adds or overwrites, so setting a state twice keeps the last one.
            this.licenseInfos[module] = state;
        }

        public void ResetActivationStates()
        {
            // Clear must come first, because Add throws on a key that already exists.
            this.licenseInfos.Clear();
            foreach (var module in Enum.GetValues(typeof (ApplicationModule)))
                this.licenseInfos.Add((ApplicationModule)module, ActivationState.Unknown);
        }
    }



}
