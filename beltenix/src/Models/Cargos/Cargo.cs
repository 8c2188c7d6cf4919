using Newtonsoft.Json;
using System;

namespace beltenix.Models.Cargos
{
    /// <summary>
    /// A cargo request as the server sends it, with its state, transport kind and services.
    /// </summary>
    public class Cargo
    {
        public Guid Id { get; set; }

        public string SxNumber { get; set; }

        [JsonProperty("Name")]
        public string SxName { get; set; }

        public DateTime CreatedOn { get; set; }

        [JsonProperty("SxRequestState")]
        public RequestState CargoStateRequest { get; set; }

        /// <summary>
        /// The picture of the state's step, numbered by its place in Constants.Statuses; none for
        /// a state not there.
        /// </summary>
        public string RequestStateIcon
        {
            get
            {
                var index = CargoStateRequest == null ? -1 : Constants.Statuses.IndexOf(CargoStateRequest.Name);
                return index < 0 ? null : $"ic_status{index + 1}";
            }
        }

        public Guid SxTransportKindId { get; set; }

        [JsonProperty("SxIsFullCheck")]
        public bool SxCheck { get; set; }

        [JsonProperty("SxIsAuditComplete")]
        public bool SxAuditComplete { get; set; }

        [JsonProperty("SxIsDangerous")]
        public bool SxDangerous { get; set; }

        [JsonProperty("SxFromHongKong")]
        public bool SxHK { get; set; }

        [JsonProperty("SxIsBackNDS")]
        public bool SxNDS { get; set; }

        [JsonProperty("SxStoraged")]
        public bool SxStorage { get; set; }

        public decimal SxFactCalcTotal { get; set; }

        public decimal SxFactWeight { get; set; }

        public decimal SxWeight { get; set; }

        public decimal SxVolume { get; set; }

        public decimal SxPrice { get; set; }

        public int SxPlaceAmount { get; set; }

        public string SxNote { get; set; }

        public string SxDeclarationNumber { get; set; }

        public Guid SxCategoryCargoId { get; set; }

        public Guid SxProductInCategoryId { get; set; }

        public Guid SxRecipientId { get; set; }

        /// <summary>
        /// The list shows a cargo's row only while this holds.
        /// </summary>
        public bool IsAnimationVisible { get; set; } = true;
    }
}
