/*
 * Holds a parcel recipient as read from JSON. Its location is kept both as nested branch, city and
 * street objects and as separate identifiers for state, region, city, street and branch.
 * Properties without JsonProperty, such as the two info strings and the two flags, serialize under
 * their own names.
 */
using Newtonsoft.Json;
using System;

namespace beltenix.Models
{
    /// <summary>
    /// Класс описывает получателя посылки
    /// </summary>
    public class Recipient
    {
        public Guid Id { get; set; }

        [JsonProperty("SxName")]
        public string Name { get; set; }

        [JsonProperty("SxPhone")]
        public string Phone { get; set; }
       

        /// <summary>
        /// The nested Branch, City and Street objects and the MeestBranchId, MeestCityId and
        /// MeestStreetId identifiers are separate properties, and nothing here keeps them in step.
        /// </summary>
        [JsonProperty("SxMeestBranch")]
        public MeestBranch Branch { get; set; }

        [JsonProperty("SxMeestCity")]
        public City City { get; set; }

        [JsonProperty("SxMeestStreet")]
        public Street Street { get; set; }

        [JsonProperty("SxHouse")]
        public string House { get; set; }

        [JsonProperty("SxFlat")]
        public string Flat { get; set; }

        /// <summary>
        /// SxType holds an identifier, read from the JSON field SxTypeId.
        /// </summary>
        [JsonProperty("SxTypeId")]
        public Guid SxType { get; set; }

        [JsonProperty("SxAccountId")]
        public Guid AccountId { get; set; }

        [JsonProperty("SxMeestStateId")]
        public Guid MeestStateId { get; set; }

        [JsonProperty("SxMeestRegionId")]
        public Guid MeestRegionId { get; set; }

        [JsonProperty("SxMeestCityId")]
        public Guid MeestCityId { get; set; }

        [JsonProperty("SxMeestStreetId")]
        public Guid MeestStreetId { get; set; }

        [JsonProperty("SxMeestBranchId")]
        public Guid MeestBranchId { get; set; }

        [JsonProperty("SxDoor")]
        public bool Door { get; set; }

        /// <summary>
        /// Краткая информация о получателе
        /// </summary>
        public string RecipientShortInfo { get; set; }

        /// <summary>
        /// Это мытно экспресс
        /// </summary>
        public bool IsMeestExpress { get; set; }

        /// <summary>
        /// Это Самовывоз
        /// </summary>
        public bool IsPickup { get; set; }

        /// <summary>
        /// Полная информация о получателе
        /// </summary>
        public string RecipientLongInfo { get; set; }
    }
}
