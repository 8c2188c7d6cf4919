/*
 * Reads and completes operation records in SxOperationCollection for the account whose id is
 * stored under the "User" setting. The two listing methods and the lookup by id only build OData
 * query strings and all pass them to LoadOperations, which turns any failure into an empty list.
 * FinishOperation sends one PUT that marks an operation as confirmed and paid.
 */
namespace beltenix.Services
{
    #region Using Directives
    using Plugin.Settings;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using beltenix.Models;
    using beltenix.Services.Rest;
    #endregion

    public class OperationsService
    {
        private readonly RestService restService;

        public OperationsService()
        {
            restService = new RestService();
        }

        public async Task<List<Operation>> GetUserOperations()
        {
            // If no "User" setting exists, the default empty string goes into guid'' unchanged.
            var userGuid = CrossSettings.Current.GetValueOrDefault("User", string.Empty);

            // The filter keeps one fixed operation type and drops operations whose SxNumber starts
            // with MF. $expand brings the cash status, currency and request back inside each
            // operation.
            var requestString =
                $"SxOperationCollection?$filter=SxAccount/Id eq guid'{userGuid}' and SxOperationType/Id eq guid'99c86ce7-1688-4903-a236-4e4959b88f48' and not startswith(SxNumber, 'MF')&$expand=SxCashStatus,SxCurrency,SxRequest";

            return await LoadOperations(requestString);
        }

        public async Task<List<Operation>> GetOperationsByRequestId(Guid cargoRequestGuid)
        {
            var userGuid = CrossSettings.Current.GetValueOrDefault("User", string.Empty);

            // The filter is the same as in GetUserOperations, with one more match on the request
            // id, so only that request's operations are returned.
            var requestString =
                $"SxOperationCollection?$filter=SxAccount/Id eq guid'{userGuid}' and SxOperationType/Id eq guid'99c86ce7-1688-4903-a236-4e4959b88f48' and SxRequest/Id eq guid'{cargoRequestGuid.ToString()}' and not startswith(SxNumber, 'MF')&$expand=SxCashStatus,SxCurrency,SxRequest";

            return await LoadOperations(requestString);
        }

        public async Task<Operation> GetOperationById(Guid operationId)
        {
            var requestString =
                $"SxOperationCollection?$filter=Id eq guid'{operationId}'&$expand=SxCashStatus,SxCurrency,SxRequest";

            var operations = await LoadOperations(requestString);

            // Returns null both when the id matches nothing and when the load failed, because
            // LoadOperations gives an empty list in either case.
            return operations.FirstOrDefault();
        }

        public async Task<List<Operation>> LoadOperations(string requestString)
        {
            try
            {
                var response = await restService.GetAsync<BpmDataContainer<List<Operation>>>(requestString);
                return response.Data.Result;
            }
            catch
            {
                return new List<Operation>();
            }
        }

        public async Task<bool> FinishOperation(Guid operationId)
        {
            try
            {
                // SxPaymentDate is the current UTC time in the yyyy-MM-ddTHH:mm:ssZ pattern, where
                // the literal Z marks the value as UTC.
                var requestModel =
                    new { SxLaunchedTransactionId = Constants.SuperuserId, SxProcRun = true, SxConfirmed = true, SxPaymentDate = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") };
                await restService.PutAsync($"SxOperationCollection(guid'{operationId.ToString()}')", requestModel);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
