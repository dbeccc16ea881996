/*
 * Internal value type of three public fields: an id, a name and a long order number.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    #region Medical Data Types

    internal struct MedicalDataType
    {
        public string id;
        public string name;
        public long orderNr;
    }

    #endregion Medical Data Types
}
