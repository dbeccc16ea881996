namespace VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using VALVIVEX.Norroza.M1.Mobile.ClientModel;
    using VALVIVEX.Norroza.M1.Mobile.ServiceModel;

    /// <summary>
    /// Per-user, per-device state that modules read: credentials, module activation, patient and
    /// reference data.
    /// </summary>
    public interface IApplicationContext
    {
        /// <summary>
        /// Gets the password for the active user.
        /// </summary>
        string Password { get; }

        /// <summary>
        /// Gets the username of the active user.
        /// </summary>
        string User { get; }

        /// <summary>
        /// Gets the device id for the current device.
        /// </summary>
        string DeviceId { get; }

        /// <summary>
        /// Returns whether the user is authenticated.
        /// </summary>
        bool IsAuthenticated { get; }

        /// <summary>
        /// Gets the service credentials for the web services.
        /// </summary>
        /// <returns>The service credentials.</returns>
        IServiceCredentials GetServiceCredentials();

        /// <summary>
        /// Retrieves the local module ID for the passed module.
        /// </summary>
        /// <param name="module">The modul which ID needs to be returned.</param>
        /// <returns>Returns the modul ID.</returns>
        string GetModuleId(ApplicationModule module);

        /// <summary>
        /// Returns the activation state of a given module.
        /// </summary>
        /// <returns>The current activation state.</returns>
        /// <param name="module">The desired module which ID needs to be returned.</param>
        ActivationState GetActivationState(ApplicationModule module);

        /// <summary>
        /// Sets the activation state of the given module.
        /// </summary>
        /// <param name="module">The module which activation state sholud be set.</param>
        /// <param name="state">The new activation state.</param>
        void SetActivationState(ApplicationModule module, ActivationState state);

        /// <summary>
        /// Resets all activation states of all modules.
        /// </summary>
        void ResetActivationStates();

        /// <summary>
        /// Settable, while User is get-only; this interface does not link the two.
        /// </summary>
        EmployeeInfo UserInfo { get; set; }

        IEnumerable<EmployeeInfo> RelatedPhysicians { get; set; }

        long ConfigurationId { get; }

        DateTime Now { get; }

        /// <summary>
        /// Same type as SelectedEstablishment; both are read-only here.
        /// </summary>
        Practice SelectedPractice { get; }

        Practice SelectedEstablishment { get; }

        /// <summary>
        /// Replacing this swaps the patient's base data, file entries and image together.
        /// </summary>
        IPatientData CurrentPatient { get; set; }

        IEnumerable<TextModule> TextModules { get; set; }

        IEnumerable<PatientFileType> PatientFileTypes { get; set; }

        /// <summary>
        /// No setter, unlike PatientFileTypes, so only the implementation decides its contents.
        /// </summary>
        IEnumerable<PatientFileType> DocumentationFileTypes { get; }
    }

    /// <summary>
    /// Groups one patient's base data, file entries and image so they travel as a unit.
    /// </summary>
    public interface IPatientData
    {
        /// <summary>
        /// Gets or sets the base data of the current selected patient with base data. This is applied by all modules. 
        /// </summary>
        PatientInfo Patient { get; set; }

        IEnumerable<PatientFileEntry> FileEntries { get; set; }

        byte[] Image { get; set; }
    }
}
