/*
 * Holds a product with a danger flag, linked to its category by ProductCategoryId.
 */
using System;

namespace beltenix.Models
{
    public class Product
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool IsDanger { get; set; }

        public Guid ProductCategoryId { get; set; }
    }
}
