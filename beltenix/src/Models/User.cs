namespace beltenix.Models
{
    using System;
    using Newtonsoft.Json;
    using beltenix.Models.UserDeliveryRates;

    /// <summary>
    /// User model
    /// </summary>
    public class User
    {
        /// <summary>
        /// Init user model
        /// </summary>
        public User()
        {
            // Owner starts non-null so a new User never needs a null check on it. Other members
            // keep their defaults until JSON fills them: Guid.Empty ids, DateTime.MinValue dates,
            // zero amounts and null rate objects. Each rate id and its rate object are mapped from
            // separate JSON fields, so one may be set while the other is empty.
            this.Owner = new Owner();
        }

        #region public Properties

        /// <summary>
        /// Gets or sets the owner
        /// </summary>
        public Owner Owner { get; set; }

        /// <summary>
        /// Gets user bounus balance
        /// </summary>
        [JsonProperty("SxBalance")]
        public decimal SxBalance { get; set; }

        /// <summary>
        /// Gets or sets user id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets user Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the user code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the OwnerId
        /// </summary>
        public Guid OwnerId { get; set; }

        /// <summary>
        /// Gets or sets the Phone
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Activate LP
        /// </summary>
        [JsonProperty("SxActivateLP")]
        public bool ActivateLP { get; set; }

        /// <summary>
        /// If user are not activate LP
        /// </summary>
        public bool ActivateLPNot
        {
            // Read-only inverse of ActivateLP, for bindings that need the negated flag. Newtonsoft
            // serializes it, but it has no setter and is skipped when deserializing.
            get
            {
                return !ActivateLP;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user activated the bonuses
        /// </summary>
        [JsonProperty("SxBonusesActivated")]
        public bool BonusesActivated { get; set; }

        /// <summary>
        /// Gets or sets the Date Activate
        /// </summary>
        [JsonProperty("SxDateActivate")]
        public DateTime DateActivate { get; set; }

        /// <summary>
        /// Gets or sets the Date Birth
        /// </summary>
        public DateTime DateBirth { get; set; }

        /// <summary>
        /// Gets or sets the PercentLP
        /// </summary>
        [JsonProperty("SxPercentLP")]
        public decimal PercentLP { get; set; }

        /// <summary>
        /// Gets or sets user bonus amount
        /// </summary>
        [JsonProperty("SxBonusAmount")]
        public decimal BonusAmount { get; set; }

        /// <summary>
        /// Gets or sets the ContactId
        /// </summary>
        [JsonProperty("PrimaryContactId")]
        public Guid ContactId { get; set; }

        /// <summary>
        /// Gets or sets user trein rate id
        /// </summary>
        [JsonProperty("SxMeestTarifTrainId")]
        public Guid TrainRateId { get; set; }

        /// <summary>
        /// Gets user train rates
        /// </summary>
        [JsonProperty("SxMeestTarifTrain")]
        public TrainRate MeestTarifTrain { get; set; }

        /// <summary>
        /// Gets or sets user sea rate id
        /// </summary>
        [JsonProperty("SxMeestTarifSeaId")]
        public Guid SeaRateId { get; set; }

        /// <summary>
        /// Gets or sets user sea rate
        /// </summary>
        [JsonProperty("SxMeestTarifSea")]
        public SeaRate MeestTarifSea { get; set; }

        /// <summary>
        /// Gets or sets user avia rate id
        /// </summary>
        [JsonProperty("SxMeestTarifId")]
        public Guid AviaRateId { get; set; }

        /// <summary>
        /// Gets or sets user avia rate
        /// </summary>
        [JsonProperty("SxMeestTarif")]
        public AviaRate MeestTarif { get; set; }
        #endregion
    }
}
