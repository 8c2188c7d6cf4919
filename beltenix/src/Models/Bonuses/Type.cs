/*
 * A bonus's type as deserialized, holding just a name.
 */
namespace beltenix.Models.Bonuses
{
    public class Type
    {
        public string Name { get; set; }
    }
}
