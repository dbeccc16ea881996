using System;


namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    /// <summary>
    /// Enumerates the various options which could be passed to the serive for
    /// retrieving the lists.
    /// Multiple options can be combined by concatenating them as wished by
    /// using bitwise ORs ('|' has to be used, not '||').
    /// </summary>

    [Flags]
    public enum PatientFileOptions
    {
        /// <summary>
        /// Zero - This will also be the value wich applies to all default
        /// constructors of PatientFileOptions. Basically what this means that only
        /// some raw information about the list will be transmitted but no details.
        /// </summary>

        None = 0,

        /// <summary>
        /// Transmit important data (storing this may be unlegal in some countries:
        /// Germany).
        /// </summary>

        ImportantData = 0x01,

        /// <summary>
        /// Transmit attachment headers. If this flag il left unset there will be
        /// no mentioning of attachments (neither image nor other files!). The
        /// PatientFileTyp refer to the DataIdentification of a given document as
        /// specified in the pops_mobil-document.
        /// </summary>

        AttachmentHeaders = 0x02,

        /// <summary>
        /// Transmit complete (text plus stream-blob) attachment. If this filter is
        /// left unset while AttachmentHeaders is set however there will be headers
        /// but no content. Implies HEADERS.
        /// </summary>

        AttachmentsComplete = 0x04,

        /// <summary>
        /// Attributes of files associated to the sample. This is a hidden option
        /// which most of the times will not be used. Please refer to the
        /// additional documentation listed in the .pdf-document-description of
        /// the interface.
        /// </summary>

        Attributes = 0x08,

        /// <summary>
        /// Transmit the patient-file entries themselves (not only the important data).
        /// </summary>

        PatientFileEntries = 0x10,

        /// <summary>
        /// Transmit the real names of authors and physicians.
        /// </summary>

        IncludeRealNames = 0x20,

        /// <summary>
        /// Transmit deleted entries as well.
        /// </summary>

        IncludeDeleted = 0x40,
    }
}
