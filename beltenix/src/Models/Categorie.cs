/*
 * Holds only a category name, with no identifier or other data.
 */
namespace beltenix.Models
{
    public class Categorie
    {
        public string Name { get; set; }
    }
}
