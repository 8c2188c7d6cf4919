/*
 * Holds a city as read from JSON, with its region and state kept both as nested objects and as
 * identifiers. The display strings are built from the nested objects only.
 */
using Newtonsoft.Json;
using System;
using beltenix.Models.Cities;

namespace beltenix.Models
{
    public class City
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        [JsonProperty("SxStateMeest")]//рзинач с регионом
        public Models.Cities.StateMeest StateMeest { get; set; }

        [JsonProperty("SxRegionMeest")]//Районы
        public RegionMeest RegionMeest { get; set; }

        [JsonProperty("SxRegionMeestId")]//Районы
        public Guid RegionId { get; set; }

        [JsonProperty("SxStateMeestId")] //рзинач с регионом
        public Guid StateId { get; set; }

        /// <summary>
        /// For Name "A", region "B" and state "C" this yields "A, B р-н, C обл."; RegionMeest and
        /// StateMeest must both be set.
        /// </summary>
        public string FullName
        {
            get
            {
                return Name + ", " + RegionMeest.Name + " р-н, " + StateMeest.Name + " обл.";
            }
        }
        /// <summary>
        /// Returns an empty string when the region name is null, but RegionMeest itself must not be
        /// null. The setter discards assigned values.
        /// </summary>
        public string RegionName
        {
            get
            {
                return RegionMeest.Name ?? "";
            }
            set
            {

            }
        }
        public string StateName
        {
            get
            {
                return StateMeest.Name ?? "";
            }
            set
            {

            }
        }
    }
}
