/*
 * Holds a product category's identifier, name and description.
 */
using System;

namespace beltenix.Models
{
    public class ProductCategory
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
