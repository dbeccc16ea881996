/*
 * Describes one phone number sent as JSON, split into country code, area code and subscriber
 * number, plus a display order, a type and a free-text description. Only ID must be present and
 * non-null on deserialization; every other key must be present but may carry null.
 */
using System;

using Newtonsoft.Json;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;


namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    [ElementDocumentation("Represents a phone number", Remarks = @"A phone number can consist of three parts:

1. Country calling code (COUNTRYCODE)
2. Area code (AREACODE)
3. Subscriber number (CODE)")]
    [Changelog(1)]
    [JsonObject]
    public class PhoneNumber
    {
        [ElementDocumentation("Id of the phone number")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        public long Id { get; set; }

        /// <summary>
        /// The number parts are strings, so leading zeros and signs are kept exactly as sent, and
        /// any of the three parts may be null.
        /// </summary>
        [ElementDocumentation("The subscriber number part of the phone number")]
        [Changelog(1)]
        [Meaning("DE", "Rufnummer")]
        [JsonProperty(PropertyName = "CODE", Required = Required.AllowNull)]
        public string Code { get; set; }

        [ElementDocumentation("The area code part of the phone number")]
        [Changelog(1)]
        [Meaning("DE", "Ortsvorwahl")]
        [JsonProperty(PropertyName = "AREACODE", Required = Required.AllowNull)]
        public string AreaCode { get; set; }

        [ElementDocumentation("The country code part of the phone number")]
        [Changelog(1)]
        [Meaning("DE", "Ländervorwahl")]
        [JsonProperty(PropertyName = "COUNTRYCODE", Required = Required.AllowNull)]
        public string CountryCode { get; set; }

        /// <summary>
        /// Nullable, so code that sorts numbers by it has to decide explicitly where entries
        /// without an order go.
        /// </summary>
        [ElementDocumentation("The order in which the phone number is meant to be displayed")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "ORDERNR", Required = Required.AllowNull)]
        public long? OrderNr { get; set; }

        /// <summary>
        /// The key must be present. The property is the enum itself, so any mapping of the listed
        /// letters onto PhoneNumberType happens outside this class.
        /// </summary>
        [ElementDocumentation("The type of the number.",
            Remarks = @"The type can be one of the following values:

P = Phone
F = Fax
C = Cellphone
M = Modem
U = Unknown

All other values will be treated as ""Unknown""")]
        [Changelog(2)]
        [JsonProperty(PropertyName = "TYPE", Required = Required.AllowNull)]
        public PhoneNumberType Type { get; set; }

        [ElementDocumentation("A description for the number.",
            Remarks = @"The description can be used to define the kind of the number, e.g. ""Home"", ""Office"" or ""Private"". But it can be also any other describing text.")]
        [Changelog(2)]
        [JsonProperty(PropertyName = "DESCRIPTION", Required = Required.AllowNull)]
        public string Description { get; set; }
    }
}
