/*
 * State data reduced to a single Name property.
 */
namespace beltenix.Models.Cities
{
    public class StateMeest
    {
        public string Name { get; set; }
    }
}
