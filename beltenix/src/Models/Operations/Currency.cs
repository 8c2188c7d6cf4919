/*
 * A currency known only by its Name.
 */
namespace beltenix.Models.Operations
{
    public class Currency
    {
        public string Name { get; set; }
    }
}
