/*
 * Manages file records attached to a request in SxRequestFileCollection. Adding a file takes two
 * calls in order. First, CreateCargoFile posts an Atom XML entry with an id made on the client and
 * returns that id. Then UploadCargoFile PUTs the bytes into a column of that record. Both calls
 * use HttpWebRequest synchronously with the session cookies and BPMCSRF token, and they let
 * exceptions reach the caller. Listing, downloading and deleting go through RestService instead
 * and turn errors into empty results or false.
 */
namespace beltenix.Services
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Linq;
    using beltenix.Models;
    using beltenix.Services.Rest;
    using Xamarin.Forms;
    using static beltenix.Constants;
    #endregion

    public class RequestFileService : BaseOdataService
    {
        #region Fields

        private readonly RestService restService;

        #endregion

        #region Constructors
        public RequestFileService()
        {
            restService = new RestService();
        }
        #endregion

        #region Methods
        public Guid CreateCargoFile(Guid cargoRequestId, string fileName)
        {
            Connection connection = Xamarin.Forms.Application.Current.Properties["Connection"] as Connection;
            var cookieContainer = connection.Cookie;
            // The id is generated here and sent inside the entry, so the caller knows it without
            // parsing the response. It is returned only when the server answers 201 Created.
            var fileRecordId = Guid.NewGuid();
            // The fixed TypeId is written into every file record created here.
            XElement content = new XElement(
                dsmd + "properties",
                new XElement(ds + "SxRequestId", cargoRequestId),
                new XElement(ds + "Id", fileRecordId.ToString()),
                new XElement(ds + "TypeId", "529BC2F8-0EE0-DF11-971B-001D60E938C6"),
                new XElement(ds + "Name", fileName));
            XElement root = new XElement(
                atom + "entry",
                new XElement(
                    atom + "content",
                    new XAttribute("type", "application/xml"),
                    content));

            Console.WriteLine(root.ToString());


            // The collection name is appended to serverUri with no separator, so serverUri has to
            // end with a slash.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Concat(serverUri, "SxRequestFileCollection"));

            var csrfToken = cookieContainer
                .GetCookies(new Uri(authServiceUri))["BPMCSRF"].Value;
            request.Headers.Add(
                "BPMCSRF", csrfToken);

            request.CookieContainer = cookieContainer;
            request.Method = "POST";
            request.Accept = "application/atom+xml";
            request.ContentType = "application/atom+xml;type=entry";

            // The entry is written straight into the request stream. Disposing the writer flushes
            // it before GetResponse completes the request.
            using (XmlWriter xw = XmlWriter.Create(request.GetRequestStream()))
            {
                root.WriteTo(xw);
            }

            // GetResponse throws a WebException on error statuses, so Guid.Empty is returned only
            // for a non-error status other than 201.
            using (WebResponse response = request.GetResponse())
            {
                var resp = (HttpWebResponse)response;

                if (resp.StatusCode == HttpStatusCode.Created)
                {
                    return fileRecordId;
                }
            }

            return Guid.Empty;
        }

        public void UploadCargoFile(Guid fileRecordId, string columnName, byte[] file)
        {
            Connection connection = Xamarin.Forms.Application.Current.Properties["Connection"] as Connection;
            var cookieContainer = connection.Cookie;
            // columnName selects which binary column of the record receives the bytes. GetFileData
            // reads the Data column back.
            string postURL = $"{serverUri}SxRequestFileCollection(guid'{fileRecordId.ToString()}')/{columnName}";

            HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(postURL);
            request.CookieContainer = cookieContainer;

            var csrfToken = cookieContainer
                .GetCookies(new Uri(authServiceUri))["BPMCSRF"].Value;
            request.Headers.Add(
                "BPMCSRF", csrfToken);

            request.Method = "PUT";
            request.Accept = "application/octet-stream,application/json;odata=verbose";
            request.ContentType = "multipart/form-data;boundary=+++++";

            // stream file to server
            using (Stream stream = request.GetRequestStream())
            {
                // The whole array is written in one call, so an empty array sends an empty body.
                stream.Write(file, 0, file.Length);
            }

            // The response is requested only to complete the upload and is disposed at once. Error
            // statuses reach the caller as exceptions.
            request.GetResponse().Dispose();
        }

        public async Task<List<CargoFile>> SelectCargoFiles(Guid cargoId)
        {
            try
            {
                var requestUri = $"SxRequestFileCollection?$filter=SxRequest/Id eq guid'{cargoId}'";

                var response = await restService.GetAsync<BpmDataContainer<List<CargoFile>>>(requestUri);

                return response.Data.Result;
            }
            catch (Exception)
            {
                return new List<CargoFile>();
            }
        }

        public async Task<byte[]> GetFileData(Guid fileId)
        {
            try
            {
                var connection = Xamarin.Forms.Application.Current.Properties["Connection"] as Connection;
                var csrfToken = connection.Cookie.GetCookies(new Uri(Constants.authServiceUri))["BPMCSRF"].Value;

                var headers =
                               new Dictionary<string, string> { { "BPMCSRF", csrfToken }, { "Accept", "application/octet-stream,application/json;odata=verbose" }, { "MaxDataServiceVersion", "2.0" } };

                // Unlike the other RestService calls here, this one passes the full URI, including
                // serverUri, and takes the response as a stream.
                var stream = await restService.GetAsync($"{Constants.serverUri}SxRequestFileCollection(guid'{fileId.ToString()}')/Data", headers);

                // The stream is copied into memory and read back from position zero. ReadBytes
                // with the full length returns every byte, and the int cast limits the size to
                // int.MaxValue.
                var ms = new MemoryStream();
                stream.CopyTo(ms);

                ms.Seek(0, SeekOrigin.Begin);
                var br = new BinaryReader(ms);
                return br.ReadBytes((int)ms.Length);
            }
            catch (Exception)
            {
                // An empty array stands for any failure, so a caller cannot tell a failed download
                // from an empty file.
                return new byte[0];
            }
        }

        public async Task<bool> DeleteCargoFileAsync(Guid fileId)
        {
            try
            {
                var connection = Xamarin.Forms.Application.Current.Properties["Connection"] as Connection;
                var csrfToken = connection.Cookie.GetCookies(new Uri(Constants.authServiceUri))["BPMCSRF"].Value;

                var headers =
                    new Dictionary<string, string> { { "BPMCSRF", csrfToken }, { "Accept", "application/json;odata=verbose" }, { "MaxDataServiceVersion", "2.0" } };

                // Removes the file record by id, sending the same CSRF and OData headers as the
                // other writes.
                await restService.DeleteAsync($"SxRequestFileCollection(guid'{fileId.ToString()}')", headers);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
