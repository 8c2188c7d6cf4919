namespace beltenix.Models.Users
{
    using System;

    /// <summary>
    /// Class for getting user birthday
    /// </summary>
    public class UserBithday
    {
        /// <summary>
        /// Gets or sets the anniversary record id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets user birthday date
        /// </summary>
        public DateTime Date { get; set; }
    }
}
