/*
 * HTTP verbs over resource paths, each taking optional extra headers. The generic overloads return
 * a result typed as T, GET can also return a raw Stream, and the untyped PUT, DELETE and POST
 * return no result. PUT and POST carry a request body object.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace beltenix.Services.Rest
{
    public interface IRestService
    {
        Task<T> GetAsync<T>(string resource, Dictionary<string, string> additionalHeaders = null);

        Task<T> PutAsync<T>(string resource, object requestBody, Dictionary<string, string> additionalHeaders = null);

        Task<T> DeleteAsync<T>(string resource, Dictionary<string, string> additionalHeaders = null);

        Task<T> PostAsync<T>(string resource, object requestBody, Dictionary<string, string> additionalHeaders = null);

        Task<Stream> GetAsync(string resource, Dictionary<string, string> additionalHeaders = null);

        Task PutAsync(string resource, object requestBody, Dictionary<string, string> additionalHeaders = null);

        Task DeleteAsync(string resource, Dictionary<string, string> additionalHeaders = null);

        Task PostAsync(string resource, object requestBody, Dictionary<string, string> additionalHeaders = null);
    }
}
