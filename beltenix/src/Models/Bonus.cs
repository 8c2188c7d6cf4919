/*
 * Holds one bonus movement read from JSON and derives display values from it; the JsonProperty
 * attributes map the Sx-prefixed JSON names onto these properties. The string, color and icon
 * properties all branch on whether Type.Name equals "Приход", so Type must be set before any of
 * them is read.
 */
using Newtonsoft.Json;
using System;
using beltenix.Models.Bonuses;
using Xamarin.Forms;

namespace beltenix.Models
{
    public class Bonus
    {
        public Guid Id { get; set; }

        [JsonProperty("SxRequest")]
        public Models.Bonuses.Request Request { get; set; }

        [JsonProperty("SxOperation")]
        public Operation Operation { get; set; }

        [JsonProperty("SxAmountBonus")]
        public decimal Amount { get; set; }

        [JsonProperty("SxBonusAll")]
        public decimal Total { get; set; }

        [JsonProperty("CreatedOn")]
        public DateTime Created { get; set; }

        [JsonProperty("SxType")]
        public Models.Bonuses.Type Type { get; set; }

        /// <summary>
        /// With Type.Name "Приход" and Amount 15 this gives "Начислено: 15", and any other name
        /// gives "Списано: 15". The setter discards whatever is assigned.
        /// </summary>
        public string BonusStr //Начислено или Списано
        {
            get
            {
                return Type.Name == "Приход" ? "Начислено: " + Amount : "Списано: " + Amount;
            }
            set
            {

            }
        }
        public Color BonusColor //Цвет
        {
            get
            {
                return Type.Name == "Приход" ? Color.Green : Color.Red;
            }
        }
        public string TotalStr //Остаток
        {
            get
            {
                return "Остаток: " + Total;
            }
        }
        /// <summary>
        /// Formats Created as two-digit day, two-digit month and four-digit year, separated by
        /// dots.
        /// </summary>
        public string Shortdate
        {
            get
            {
                return Created.ToString("dd.MM.yyyy");
            }
        }
        public string TypeIco
        {
            get
            {
                return Type.Name == "Приход" ? "round_arrow_upward_black_18.png" : "round_arrow_downward_black_18.png";
            }
        }
    }
}
