using Newtonsoft.Json;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    /// <summary>
    /// Represents an activation state of an application module.
    /// </summary>
    [Changelog(1)]
    [ElementDocumentation("Contains information about the activation state of an application module")]
    [JsonObject]
    public class Activation
    {
        /// <summary>
        /// Gets or sets the module.
        /// </summary>
        /// <value>
        /// The module.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("The id of the module", Remarks = "Actually 2 modules exist:\n\n92: Patient\n97: Documentation")]
        [JsonProperty("MODULEID", Required = Required.Always)]
        public ApplicationModule Module { get; set; }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("The activation state of the module", Remarks = "Possible states:\n\n0: Activated\n1: NoLicense\n2: LicenseExpired\n\nAll other values will be treated as \"NoLicense\" ")]
        [JsonProperty("ACTIVATION", Required = Required.Always)]
        public ActivationState State { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Activation"/> class.
        /// </summary>
        public Activation()
        {
            // Newtonsoft calls this parameterless constructor when deserializing. Both properties
            // are Required.Always, so a successful parse always overwrites these defaults; they
            // only last for instances built in code.
            Module = ApplicationModule.Patients;
            State = ActivationState.Unknown;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Activation"/> class.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <param name="state">The state.</param>
        public Activation(ApplicationModule module, ActivationState state)
        {
            // Values are stored as given, with no check that they are defined members of either
            // enum.
            Module = module;
            State = state;
        }

    }
}
