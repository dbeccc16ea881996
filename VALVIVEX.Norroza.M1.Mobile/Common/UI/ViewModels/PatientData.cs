/*
 * Holds the selected patient's info, file entries and image as settable state; the id is read
 * through the patient object instead of being stored on its own.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using System.Collections.Generic;

namespace VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels
{
    /// <summary>
    /// Holds the data of the currently selected patient.
    /// </summary>
    public class PatientData : IPatientData
    {
        public long? PatientId
        {
            // Null whenever no patient is set, such as in the fresh instance ClearSession creates.
            get { return this.Patient == null ? default(long?) : this.Patient.Id; }
        }

        private PatientInfo _patient;
        public PatientInfo Patient { get { return this._patient; } set { this._patient = value; } }
        public IEnumerable<PatientFileEntry> FileEntries { get; set; }
        public byte[] Image { get; set; }
    }
}
