/*
 * Holds a feature's identifier, description and on/off flag, with the flag read from the JSON
 * field SxEnable.
 */
using Newtonsoft.Json;
using System;

namespace beltenix.Models
{
    public class FeatureSettings
    {
        public Guid Id { get; set; }

        [JsonProperty("SxEnable")]
        public bool IsEnabled { get; set; }

        public string Description { get; set; }
    }
}
