/*
 * A cargo request's state; Cargo.RequestStateIcon looks its Name up in Constants.Statuses.
 */
namespace beltenix.Models.Cargos
{
    public class RequestState
    {
        public string Name { get; set; }
    }
}
