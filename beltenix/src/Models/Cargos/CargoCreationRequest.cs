using System;

namespace beltenix.Models.Cargos
{
    /// <summary>
    /// A new cargo as the form fills it.
    /// </summary>
    public class CargoCreationRequest : CargoRequest
    {
        public Guid CargoKindId { get; set; }

        public Guid? TransportTarifId { get; set; }
    }
}
