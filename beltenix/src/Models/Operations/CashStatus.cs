/*
 * A cash status known only by its Name.
 */
namespace beltenix.Models.Operations
{
    public class CashStatus
    {
        public string Name { get; set; }
    }
}
