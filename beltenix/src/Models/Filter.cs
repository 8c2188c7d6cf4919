using System;

namespace beltenix.Models
{
    /// <summary>
    /// класс описывает объекты от которых начинается построение Query на backend. это: Date, Filter.
    /// </summary>
    public class CargoDateFilter : CargoFilter
    {
        /// <summary>
        /// Both bounds are nullable, so either end of the range may be left open.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDateTime { get; set; }
    }

    /// <summary>
    /// класс описывает объекты, которые создаются на мобильном клиенте и отображающихся в Picker
    /// </summary>
    public class CargoFilter
    {
        public string FilterLabel { get; set; }

        public string Filter { get; set; }

        /// <summary>
        /// Id is a string here, not a Guid as in the other models.
        /// </summary>
        public string Id { get; set; }
    }
}
