using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    /// <summary>
    /// Represents a postal address
    /// </summary>
    [ElementDocumentation("Contains information an postal address")]
    [Changelog(1)]
    [JsonObject]
    public class Address
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Id of the address")]
        [JsonProperty("ID", Required = Required.Always)]
        public long Id { get; set; }

        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        /// <value>
        /// The country.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Country part of an address")]
        [JsonProperty("COUNTRY", Required = Required.AllowNull)]
        public string Country { get; set; }

        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        /// <value>
        /// The city.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("City part of an address")]
        [JsonProperty("CITY", Required = Required.AllowNull)]
        public string City { get; set; }

        /// <summary>
        /// Gets or sets the zip code.
        /// </summary>
        /// <value>
        /// The zip code.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Zip code part of an address")]
        [JsonProperty("ZIPCODE", Required = Required.AllowNull)]
        public string ZipCode { get; set; }

        /// <summary>
        /// Gets or sets the district.
        /// </summary>
        /// <value>
        /// The district.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("District part of an address")]
        [JsonProperty("DISTRICT", Required = Required.AllowNull)]
        public string District { get; set; }

        /// <summary>
        /// Gets or sets the street.
        /// </summary>
        /// <value>
        /// The street.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Street part of an address")]
        [JsonProperty("STREET", Required = Required.AllowNull)]
        public string Street { get; set; }

        /// <summary>
        /// Gets or sets the number.
        /// </summary>
        /// <value>
        /// The number.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Housenumber of an address")]
        [JsonProperty("NUMBER", Required = Required.AllowNull)]
        public string Number { get; set; }

        /// <summary>
        /// Gets or sets the p o box.
        /// </summary>
        /// <value>
        /// The p o box.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Post office box number")]
        [JsonProperty("POBOX", Required = Required.AllowNull)]
        public string POBox { get; set; }

        /// <summary>
        /// Gets or sets the affix.
        /// </summary>
        /// <value>
        /// The affix.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("Further information about the address")]
        [JsonProperty("AFFIX", Required = Required.AllowNull)]
        public string Affix { get; set; }

        /// <summary>
        /// Gets or sets the order nr.
        /// </summary>
        /// <value>
        /// The order nr.
        /// </value>
        [Changelog(1)]
        [ElementDocumentation("The order in which the address is meant to be displayed")]
        [JsonProperty("ORDERNR", Required = Required.AllowNull)]
        public long? OrderNr { get; set; }

    }
}
