/*
 * Reads and writes cargo request records through RestService. Reads fetch one request by id, a
 * page of the user's requests, or the product categories and products. Queries and creation use
 * the "User" and "Owner" ids stored at login, and writes also need the BPMCSRF cookie from the
 * shared Connection. Failures come back as null, false or an empty list, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using beltenix.Models;
using beltenix.Models.Cargos;
using beltenix.Services.Rest;
using Xamarin.Forms;

namespace beltenix.Services
{
    public class CargoService
    {
        readonly RestService restService;
        public CargoService()
        {
            restService = new RestService();
        }

        /// <summary>
        /// Returns the first match, or null when nothing matches or the call fails.
        /// </summary>
        public async Task<Cargo> GetCargoById(Guid id)
        {
            try
            {
                var query = $"SxRequestCollection?$filter=Id eq guid'{id.ToString()}'&$expand=SxTransportKind,SxRequestState,SxCreditStatus,SxCargoClientState";
                var cargoes = (await restService.GetAsync<BpmDataContainer<List<Cargo>>>(query)).Data;
                return cargoes.Result.FirstOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Pages newest-first by CreatedOn; for example, skip 20 with take 20 returns the second
        /// page. Only requests whose number starts with "RQ" are included.
        /// </summary>
        public async Task<List<Cargo>> GetFilteredCargoRequestes(int skip = 0, int take = 20, string rawFilterQuery = "")
        {
            try
            {
                var userId = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("User", "");
                string additionalQueryPath = string.Empty;
                if (!string.IsNullOrEmpty(rawFilterQuery) && !string.IsNullOrWhiteSpace(rawFilterQuery))
                {
                    // The fragment goes right after the guid literal's closing quote, so
                    // rawFilterQuery needs a leading space to read as "and <expr>".
                    additionalQueryPath = "and" + rawFilterQuery;
                }
                var query = $"SxRequestCollection?$filter=SxAccount/Id eq guid'{userId}'{additionalQueryPath} and startswith(SxNumber, 'RQ')" +
                    $"&$orderby=CreatedOn desc&$skip={skip}&$top={take}&" +
                    $"&$expand=SxTransportKind,SxRequestState,SxCreditStatus,SxCargoClientState";
                var cargoes = (await restService.GetAsync<BpmDataContainer<System.Collections.Generic.List<Cargo>>>(query)).Data;
                return cargoes.Result;
            }
            catch (Exception)
            {
                return new List<Cargo>();
            }
        }
        public async Task<string> CreateCargoAsync(CargoCreationRequest cargoCreationRequest)
        {
            try
            {
                var bpmCsrf = ((((Application.Current.Properties)["Connection"] as Connection)).Cookie).GetCookies(new Uri(Constants.authServiceUri))["BPMCSRF"].Value;
                var userId = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("User", "");
                var ownerId = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("Owner", "");
                // New requests get fixed credit-status, request-state and client-state ids.
                // Account and owner come from the stored settings, not from the request object.
                var requestBody = new
                {
                    Name = cargoCreationRequest.Name,
                    SxCargoKindId = cargoCreationRequest.CargoKindId,
                    SxTransportKindId = cargoCreationRequest.TransportKindId,
                    SxCreditStatusId = "EAC562B4-70A5-4111-8436-14FBEEC28E1B",
                    SxRequestStateId = "67039aea-2412-4ee4-ab41-cc18d8c86af0",
                    SxTransportTariffId = cargoCreationRequest.TransportTarifId,
                    SxAccountId = userId,
                    SxWeight = cargoCreationRequest.Weight,
                    SxVolume = cargoCreationRequest.Volume,
                    SxPlaceAmount = cargoCreationRequest.PlacesAmount,
                    SxPrice = cargoCreationRequest.Price,
                    SxCargoClientStateId = "0717bf19-3e21-433a-9103-bffe32adefda",
                    SxOwnerId = ownerId,
                    SxIsFullCheck = cargoCreationRequest.IsFullCheck,
                    SxIsAuditComplete = cargoCreationRequest.IsAuditComplete,
                    SxIsDangerous = cargoCreationRequest.IsDangerous,
                    SxFromHongKong = cargoCreationRequest.FromHongKong,
                    SxIsBackNDS = cargoCreationRequest.IsBackNds,
                    SxNote = cargoCreationRequest.Notes,
                    SxDeclarationNumber = cargoCreationRequest.DeclarationNumber,
                    SxCategoryCargoId = cargoCreationRequest.ProductCategoryId,
                    SxProductInCategoryId = cargoCreationRequest.ProductId,
                    SxStoraged = cargoCreationRequest.IsStorage,
                    SxRecipientId = cargoCreationRequest.RecipientId
                };
                var headers = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"BPMCSRF",  bpmCsrf },
                    { "Accept", "application/json;odata=verbose" },
                    { "DataServiceVersion", "1.0" }
                };
                // Returns the id of the created entity as a string; null means the post or its
                // parsing failed.
                var creationResponse = await restService.PostAsync<BpmContainer<Cargo>>($"SxRequestCollection", requestBody, headers);
                return creationResponse.Data.Id.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<bool> UpdateCargoAsync(CargoUpdateRequest request)
        {
            try
            {
                var bpmCsrf = ((((Application.Current.Properties)["Connection"] as Connection)).Cookie).GetCookies(new Uri(Constants.authServiceUri))["BPMCSRF"].Value;
                // Cargo kind, tariff, account, owner and the status ids are not sent on update.
                // The declaration number is trimmed, and null stays null.
                var requestBody = new
                {
                    Name = request.Name,
                    SxTransportKindId = request.TransportKindId,
                    SxWeight = request.Weight,
                    SxVolume = request.Volume,
                    SxPlaceAmount = request.PlacesAmount,
                    SxPrice = request.Price,
                    SxIsFullCheck = request.IsFullCheck,
                    SxIsAuditComplete = request.IsAuditComplete,
                    SxIsDangerous = request.IsDangerous,
                    SxFromHongKong = request.FromHongKong,
                    SxIsBackNDS = request.IsBackNds,
                    SxNote = request.Notes,
                    SxStoraged = request.IsStorage,
                    SxDeclarationNumber = request.DeclarationNumber?.Trim(),
                    SxCategoryCargoId = request.ProductCategoryId,
                    SxProductInCategoryId = request.ProductId,
                    SxRecipientId = request.RecipientId
                };
                var headers = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"BPMCSRF",  bpmCsrf },
                    { "Accept", "application/json;odata=verbose" },
                    { "DataServiceVersion", "1.0" }
                };
                // True means only that no exception occurred during the PUT.
                await restService.PutAsync($"SxRequestCollection(guid'{request.Id}')", requestBody, headers);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Loads every category in a single unpaged request.
        /// </summary>
        public async Task<List<ProductCategory>> GetCargoProductCategoriesAsync()
        {
            try
            {
                var path = "SxCategoryCargoCollection";
                var response = (await restService.GetAsync<BpmDataContainer<List<ProductCategory>>>(path)).Data;
                return response.Result;
            }
            catch (Exception)
            {
                return new List<ProductCategory>();
            }
        }

        public async Task<List<Product>> GetCargoProductsAsync(string id)
        {
            try
            {
                // The id is inserted unescaped into the guid literal.
                var path = $"SxProductInCategoryCollection?$filter=SxCategory/Id eq guid'{id}'";
                var response = (await restService.GetAsync<BpmDataContainer<List<Product>>>(path)).Data;
                return response.Result;
            }
            catch (Exception)
            {
                return new List<Product>();
            }
        }

    }
}
