/*
 * A plain container for a name, an e-mail address, a phone number and postal address parts, with
 * no JSON attributes or behaviour.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    public class VspData
    {
        public string Name { get; set; }

        public EMailAddress EMailAddress { get; set; }

        public PhoneNumber PhoneNumber { get; set; }

        public string PostalCode { get; set; }

        public string City { get; set; }

        public string Street { get; set; }

        public string HouseNr { get; set; }
    }
}
