using System;

namespace beltenix.Models
{
    /// <summary>
    /// Links the street to its city by CityId only.
    /// </summary>
    public class Street
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public Guid CityId { get; set; }
    }
}
