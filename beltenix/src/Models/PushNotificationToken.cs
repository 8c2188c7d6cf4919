/*
 * Ties a notification token to a service id and a user id.
 */
namespace beltenix.Models
{
    public class PushNotificationToken
    {
        public string NotificationToken { get; set; }

        public string ServiceId { get; set; }

        public string UserId { get; set; }
    }
}
