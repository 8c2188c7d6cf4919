/*
 * Holds a branch with name and description, linked to its city by the CityId read from
 * SxCityMeestId.
 */
using Newtonsoft.Json;
using System;

namespace beltenix.Models
{
    public class MeestBranch
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        [JsonProperty("SxCityMeestId")]
        public Guid CityId { get; set; }
    }
}
