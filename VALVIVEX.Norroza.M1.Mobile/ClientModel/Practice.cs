using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    [ElementDocumentation("Represents a medical practice")]
    [Changelog(1)]
    [JsonObject]
    public class Practice
    {
        [ElementDocumentation("Id of the practice")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "ID", Required = Required.Always)]
        public long Id { get; set; }

        [ElementDocumentation("Name or description of the practice")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "NAME", Required = Required.AllowNull)]
        public string Name { get; set; }

        [ElementDocumentation("A collection of postal address of the practice")]
        [Changelog(1)]
        [JsonProperty(PropertyName = "ADDRESSES", Required = Required.AllowNull)]
        public Address[] Addresses { get; set; }

        [ElementDocumentation("A collection of establishments belonging to the practice",
            Remarks = @"From technical perspective, an establishment is always a practice. Establishments are used to distinguish between different locations for billing purposes.")]
        [Changelog(1)]
        [Meaning("DE", "Nebenbetriebsstätte")]
        [JsonProperty(PropertyName = "ESTABLISHMENTS", Required = Required.AllowNull)]
        public Practice[] Establishments { get; set; }

        public Practice()
        {
            // Start with an empty array so a practice built in code never has null establishments.
            // A JSON null for ESTABLISHMENTS still replaces it, which is why the search checks for
            // null.
            this.Establishments = new Practice[0];
        }

        /// <summary>
        /// Tries to identify the superior practice of an establishment. This is not really the super-ordinate practice,
        /// if the establishment is located within a locations-hierarchy, but one that is responsible for billing.
        /// </summary>
        /// <param name="allPractices">All practiceswhere will be searched for the superior practice</param>
        /// <param name="establishment">The establishment for which the superior practice will be searched</param>
        /// <returns>The practice that is responsible for the establishments billing or the establishment itself if no superior practice could be found</returns>
        public static Practice FindSuperiorPractice(IEnumerable<Practice> allPractices, Practice establishment)
        {
            if (allPractices == null)
                throw new ArgumentNullException("allPractices");
            if (establishment == null)
                throw new ArgumentNullException("establishment");

            // The top-level call passes no current superior. An establishment that matches at the
            // top level therefore yields null, and the caller gets the establishment itself back.
            var superiorPractice = FindSuperiorPractice(allPractices, establishment, null);

            if (superiorPractice != null)
                return superiorPractice;
            else
                return establishment;
        }

        private static Practice FindSuperiorPractice(IEnumerable<Practice> allPractices, Practice establishment, Practice currentSuperior)
        {
            Practice superiorPractice = null;
            
            // Depth-first, and the first match wins. Matching is by Id, not by reference.
            foreach (var practice in allPractices)
            {
                // Reject practice whose id is equal with the id of the establishment,
                // to avoid an endless result
                if (establishment.Id == practice.Id)
                    return currentSuperior;

                if (practice.Establishments != null && practice.Establishments.Length > 0)
                {
                    // Pass this practice down as the candidate, so the result is the direct
                    // parent. For A → B → C, searching C yields B, not A.
                    superiorPractice = FindSuperiorPractice(practice.Establishments, establishment, practice);

                    if (superiorPractice != null)
                        break;
                }
            }

            return superiorPractice;
        }
    }
}
