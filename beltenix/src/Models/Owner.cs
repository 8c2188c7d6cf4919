/*
 * Holds an owner's contact details: phone, Skype, email, name and address, all as plain strings.
 */
namespace beltenix.Models
{
    public class Owner
    {
        public string MobilePhone { get; set; }

        public string Skype { get; set; }

        public string Email { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }
    }
}
