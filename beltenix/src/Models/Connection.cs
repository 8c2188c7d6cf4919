namespace beltenix.Models
{
    using System.Net;
    using Xamarin.Forms;
    using beltenix.Services;

    /// <summary>
    /// Connection model
    /// </summary>
    public class Connection
    {
        /// <summary>
        /// Current webApi cookie
        /// </summary>
        private CookieContainer cookie;

        /// <summary>
        /// Initializes a new instance of the <see cref="Connection"/> class
        /// </summary>
        public Connection()
        {
            // Before sign-in, UserId is empty rather than null, while OwnerId and User stay null.
            this.IsLogged = false;
            this.UserId = string.Empty;

            // Cookie is assigned before IsConnected, as in the constructor below.
            AuthorizationService serv = new AuthorizationService();
            this.Cookie = serv.GetCookie;
            this.IsConnected = serv.IsConnected;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Connection"/> class
        /// after success authorization
        /// </summary>
        /// <param name="connection">Current connection</param>
        public Connection(Connection connection)
        {
            // Only this constructor marks the session as signed in. User is a class, so the new
            // connection shares the same User instance as the source.
            this.IsLogged = true;
            this.UserId = connection.UserId;
            this.OwnerId = connection.OwnerId;
            this.User = connection.User;

            // Cookie is assigned before IsConnected because the Cookie setter forces IsConnected
            // to true; this order lets the service's value stand.
            AuthorizationService serv = new AuthorizationService();
            this.Cookie = serv.GetCookie;
            this.IsConnected = serv.IsConnected;
        }

        /// <summary>
        /// Gets the current connection
        /// </summary>
        public static Connection Current
        {
            get
            {
                // Properties is a dictionary, so this throws KeyNotFoundException if "Connection"
                // was never stored, and returns null if the stored value is not a Connection.
                return Xamarin.Forms.Application.Current.Properties["Connection"] as Connection;
            }
        }

        /// <summary>
        /// Gets or sets cookie model
        /// </summary>
        public CookieContainer Cookie
        {
            get
            {
                return this.cookie;
            }

            set
            {
                // Assigning any cookie, even null, marks the connection as connected.
                this.IsConnected = true;
                this.cookie = value;
            }
        }

        /// <summary>
        /// Gets or sets user account
        /// </summary>
        public User User { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the
        /// shows if the mobile device is connected to the network
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// Gets or sets user Id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Gets or sets owner Id
        /// </summary>
        public string OwnerId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the
        /// shows if authorization is successful
        /// </summary>
        public bool IsLogged { get; set; }
    }
}
