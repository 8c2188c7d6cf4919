/*
 * Holds an operation read from JSON, with currency, cash status and request as nested objects, and
 * offers a copy constructor. Most properties keep their Sx names, so only the renamed ones carry
 * JsonProperty attributes.
 */
using Newtonsoft.Json;
using System;
using beltenix.Models.Operations;

namespace beltenix.Models
{
    /// <summary>
    /// Класс описывает операцию 
    /// </summary>
    public class Operation
    {
        public Guid Id { get; set; }
        public Guid SxRequestId { get; set; }
        public decimal SxAmount { get; set; }
        public decimal SxAmountBase { get; set; }
        public decimal SxRate { get; set; }

        [JsonProperty("SxCurrency")]
        public Currency Currency { get; set; }
        public string SxNumber { get; set; }

        [JsonProperty("SxOperationName")]
        public string SxName { get; set; }

        [JsonProperty("SxCashStatus")]
        public CashStatus CashStatus { get; set; }

        public bool SxCompleted { get; set; }

        public DateTime SxDateKazn { get; set; }

        [JsonProperty("SxRequest")]
        public Models.Operations.Request Request { get; set; }

        public Operation()
        {
        }

        /// <summary>
        /// Copies every scalar property but builds fresh Currency, CashStatus and Request objects
        /// that carry only Name or SxNumber from the source, so any other data on those nested
        /// objects is not carried over. A null Currency, CashStatus or Request in o throws
        /// NullReferenceException.
        /// </summary>
        public Operation(Operation o)
        {
            this.Id = o.Id;
            this.SxRequestId = o.SxRequestId;
            this.SxAmount = o.SxAmount;
            this.Currency = new Currency { Name = o.Currency.Name };
            this.SxNumber = o.SxNumber;
            this.SxName = o.SxName;
            this.CashStatus = new CashStatus { Name = o.CashStatus.Name };
            this.SxCompleted = o.SxCompleted;
            this.SxDateKazn = o.SxDateKazn;
            this.SxAmountBase = o.SxAmountBase;
            this.SxRate = o.SxRate;
            this.Request = new Models.Operations.Request { SxNumber = o.Request.SxNumber };

        }
    }
}
