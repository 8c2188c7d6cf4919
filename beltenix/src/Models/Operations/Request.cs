/*
 * The request an operation refers to, identified only by its SxNumber.
 */
namespace beltenix.Models.Operations
{
    public class Request
    {
        public string SxNumber { get; set; }
    }
}
