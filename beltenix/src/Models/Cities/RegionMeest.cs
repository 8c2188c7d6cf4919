/*
 * Region data reduced to a single Name property.
 */
namespace beltenix.Models.Cities
{
    public class RegionMeest
    {
        public string Name { get; set; }
    }
}
