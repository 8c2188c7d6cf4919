using System;

namespace beltenix.Models.Cargos
{
    /// <summary>
    /// The changes of a cargo sent to the server.
    /// </summary>
    public class CargoUpdateRequest : CargoRequest
    {
        public Guid Id { get; set; }
    }
}
