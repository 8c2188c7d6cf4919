/*
 * Sends JSON requests over HTTP and turns responses into typed objects or streams. Each call
 * builds its own HttpClient whose handler uses the cookie container of the Connection stored in
 * Application.Current.Properties under "Connection", so cookies set there go out with every
 * request. Headers come from DefaultHeaders, which adds a verbose OData Accept header unless the
 * caller sets Accept. URLs are BaseUrl plus the resource, bodies are serialized without null
 * members, and a non-success status throws HttpRequestException through ThrowIfNotSuccess before
 * any body is read.
 */
using System.Net.Http;
using Newtonsoft.Json;
using System.Text;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.Net;
using beltenix.Services.CookieManager;
using beltenix.Models;
using System.IO;
using System.Threading;
using Xamarin.Forms;

namespace beltenix.Services.Rest
{
    public class RestService : IRestService
    {
        private readonly CredentialsManagerService credentialsManagerService;

        public RestService()
        {
            // BaseUrl is fixed here and prefixed to every resource except in the Stream overload
            // of GetAsync.
            BaseUrl = Constants.serverUri;
            credentialsManagerService = new CredentialsManagerService();
        }

        public string BaseUrl { get; private set; }

        #region IRestService implementation

        public async Task<T> GetAsync<T>(string resource, Dictionary<string, string> additionalHeaders = null)
        {
            using (var client = CreateHttpClient(DefaultHeaders(additionalHeaders)))
            {
                
                var requestUrl = GetRequestUrl(BaseUrl, resource);

                using (var response = await client.GetAsync(requestUrl).ConfigureAwait(false))
                {
                    ThrowIfNotSuccess(response);

                    // The whole body is read as a string and deserialized as T; a non-success
                    // status has already thrown, so no error body is parsed.
                    var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<T>(jsonString);
                }
            }
        }

        public Task<T> PutAsync<T>(string resource, object requestBody, Dictionary<string, string> additionalHeaders = null)
        {
            // Null members are left out of the JSON, so the server sees them as absent rather than
            // null; the private overload does the sending.
            var serializedRequestBody = JsonConvert.SerializeObject(requestBody, Formatting.None, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
            var body = new StringContent(serializedRequestBody, Encoding.UTF8, "application/json");

            return PutAsync<T>(resource, body, CancellationToken.None, additionalHeaders);
        }


        public async Task<T> DeleteAsync<T>(string resource, Dictionary<string, string> additionalHeaders = null)
        {
            using (var client = CreateHttpClient(DefaultHeaders(additionalHeaders)))
            {
                var requestUrl = GetRequestUrl(BaseUrl, resource);
                using (var response = await client.DeleteAsync(requestUrl).ConfigureAwait(false))
                {
                    ThrowIfNotSuccess(response);
                    var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<T>(jsonString);
                }
            }
        }

        public Task<T> PostAsync<T>(string resource, object requestBody, Dictionary<string, string> additionalHeaders = null)
        {
            // Uses the same serialization as PutAsync<T>, and the private PostAsync<T> sends it
            // with no cancellation.
            var serializedRequestBody = JsonConvert.SerializeObject(requestBody, Formatting.None, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });

            var body = new StringContent(serializedRequestBody, Encoding.UTF8, "application/json");

            return PostAsync<T>(resource, body, CancellationToken.None, additionalHeaders);
        }

        public async Task<Stream> GetAsync(string resource, Dictionary<string, string> additionalHeaders = null)
        {
            using (var client = CreateHttpClient(DefaultHeaders(additionalHeaders)))
            {
                // resource is passed to HttpClient as is, without BaseUrl, so it must be an
                // absolute URI.
                using (var response = await client.GetAsync(resource))
                {
                    ThrowIfNotSuccess(response);
                    // A copy, because disposing the response closes its own stream.
                    return new MemoryStream(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
                }
            }
        }

        public async Task PutAsync(string resource, object requestBody, Dictionary<string, string> additionalHeaders = null)
        {
            using (var client = CreateHttpClient(DefaultHeaders(additionalHeaders)))
            {

                var requestUrl = GetRequestUrl(BaseUrl, resource);
                var serializedRequestBody = JsonConvert.SerializeObject(requestBody, Formatting.None, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                var body = new StringContent(serializedRequestBody, Encoding.UTF8, "application/json");

                var cancellationToken = CancellationToken.None;
                using (var response = await client.PutAsync(requestUrl, body, cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // Unlike PutAsync<T>, this never reads the response body; success is judged
                    // only by the status code.
                    ThrowIfNotSuccess(response);

                    return;
                }
            }
        }

        public async Task DeleteAsync(string resource, Dictionary<string, string> additionalHeaders = null)
        {
            using (var client = CreateHttpClient(DefaultHeaders(additionalHeaders)))
            {
                var requestUrl = GetRequestUrl(BaseUrl, resource);
                using (var response = await client.DeleteAsync(requestUrl).ConfigureAwait(false))
                {
                    ThrowIfNotSuccess(response);
                }
            }
        }

        public async Task PostAsync(string resource, object requestBody, Dictionary<string, string> additionalHeaders = null)
        {
            // Sends the body and checks only the status code; the response content is ignored.
            var requestUrl = GetRequestUrl(BaseUrl, resource);
            var serializedRequestBody = JsonConvert.SerializeObject(requestBody, Formatting.None, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
            var body = new StringContent(serializedRequestBody, Encoding.UTF8, "application/json");

            var cancellationToken = CancellationToken.None;

            using (var client = CreateHttpClient(DefaultHeaders(additionalHeaders)))
            {
                using (var response = await client.PostAsync(requestUrl, body, cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    ThrowIfNotSuccess(response);

                    return;
                }
            }
        }

        /// <summary>
        /// The public PostAsync&lt;T&gt; builds the content; this method builds the URL, sends it,
        /// checks the status and deserializes the reply.
        /// </summary>
        private async Task<T> PostAsync<T>(string resource, HttpContent content, CancellationToken cancellationToken, Dictionary<string, string> additionalHeaders = null)
        {
            using (var client = CreateHttpClient(DefaultHeaders(additionalHeaders)))
            {
                var requestUrl = GetRequestUrl(BaseUrl, resource);

                using (var response = await client.PostAsync(requestUrl, content, cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    ThrowIfNotSuccess(response);
                    var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<T>(jsonString);
                }
            }
        }

        private async Task<T> PutAsync<T>(string resource, HttpContent content, CancellationToken cancellationToken, Dictionary<string, string> additionalHeaders = null)
        {
            using (var client = CreateHttpClient(DefaultHeaders(additionalHeaders)))
            {

                var requestUrl = GetRequestUrl(BaseUrl, resource);

                using (var response = await client.PutAsync(requestUrl, content, cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    ThrowIfNotSuccess(response);

                    var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<T>(jsonString);
                }
            }
        }

        /// <summary>
        /// EnsureSuccessStatusCode throws HttpRequestException for any status outside 200–299; a
        /// success returns without touching the response.
        /// </summary>
        private static void ThrowIfNotSuccess(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                response.EnsureSuccessStatusCode();
            }
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Keys and values are URL-encoded and joined in the dictionary's enumeration order. For
        /// example, {"q": "a b", "n": "2"} gives "?q=a+b&amp;n=2", and null or empty input gives an
        /// empty string.
        /// </summary>
        internal string BuildParametersString(Dictionary<string, string> parameters)
        {
            if (parameters == null || parameters.Count == 0)
            {
                return string.Empty;
            }

            var builder = new StringBuilder("?");
            // Set after the first pair so that each later pair is preceded by '&'.
            var isSecondParameter = false;

            foreach (var parameter in parameters)
            {
                if (isSecondParameter)
                {
                    builder.Append('&');
                }

                var key = WebUtility.UrlEncode(parameter.Key);
                var value = WebUtility.UrlEncode(parameter.Value);
                builder.Append(key + '=' + value);

                isSecondParameter = true;
            }

            return builder.ToString();
        }

        /// <summary>
        /// Joins by plain concatenation, so exactly one of host and resource must supply the slash
        /// between them. Host "H/" and resource "items" with no parameters give "H/items".
        /// </summary>
        internal string GetRequestUrl(string host, string resource, Dictionary<string, string> parameters = null)
        {
            var queryParameters = BuildParametersString(parameters);
            return host + resource + queryParameters;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Copies the caller's headers into a new dictionary, so the caller's dictionary is never
        /// changed. Null gives only Accept = application/json;odata=verbose, {"Accept":
        /// "text/plain"} keeps text/plain, and {"X": "1"} gives X plus the default Accept.
        /// </summary>
        private Dictionary<string, string> DefaultHeaders(Dictionary<string, string> additionalHeaders = null)
        {
            var result = new Dictionary<string, string>();

            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    result[header.Key] = header.Value;
                }
            }

            if (additionalHeaders == null || !additionalHeaders.ContainsKey("Accept"))
            {

                result["Accept"] = "application/json;odata=verbose";
            }

            return result;
        }

        private HttpClient CreateHttpClient(Dictionary<string, string> headerParams = null)
        {
            // Application.Current.Properties must already hold a Connection under "Connection". If
            // it holds some other type, as gives null and reading Cookie throws
            // NullReferenceException. Each call gets a new handler but shares this one container,
            // so cookies received on one call are sent on the next.
            var handler = new HttpClientHandler
            {
                CookieContainer =  (Application.Current.Properties["Connection"] as Connection).Cookie
            };

            var client = new HttpClient(handler);

            if (headerParams != null)
            {
                foreach (var param in headerParams)
                {
                    // DefaultRequestHeaders.Add validates each name and throws for headers that
                    // belong on content, such as Content-Type.
                    client.DefaultRequestHeaders.Add(param.Key, param.Value);
                }
            }

            return client;
        }

        #endregion
    }
}
