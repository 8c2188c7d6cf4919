/*
 * Holds an identifier and a name for a cargo file.
 */
using System;

namespace beltenix.Models
{
    public class CargoFile
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
