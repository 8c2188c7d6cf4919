using System;

namespace beltenix.Models.Cargos
{
    /// <summary>
    /// The fields of a cargo that a new one and a change both send; an id left null is not sent.
    /// </summary>
    public abstract class CargoRequest
    {
        public string Name { get; set; }

        public string Notes { get; set; }

        public string DeclarationNumber { get; set; }

        public Guid TransportKindId { get; set; }

        public Guid? ProductCategoryId { get; set; }

        public Guid? ProductId { get; set; }

        public Guid? RecipientId { get; set; }

        public decimal Weight { get; set; }

        public decimal Volume { get; set; }

        public decimal Price { get; set; }

        public int PlacesAmount { get; set; }

        public bool IsFullCheck { get; set; }

        public bool IsAuditComplete { get; set; }

        public bool IsDangerous { get; set; }

        public bool FromHongKong { get; set; }

        public bool IsBackNds { get; set; }

        public bool IsStorage { get; set; }
    }
}
