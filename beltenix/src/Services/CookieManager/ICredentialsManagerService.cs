/*
 * Contract to save sign-in credentials as cookies or as login and password, then read, check or
 * clear them.
 */
using System.Net;

namespace beltenix.Services.CookieManager
{
    public interface ICredentialsManagerService
    {
        T GetCredentials<T>();

        bool HasCredentials(bool cookieCredentials = false);

        void ResetCredentials();

        bool SaveCredentials(CookieContainer container);

        bool SaveCredentials(string login, string password);
    }
}
