using Newtonsoft.Json;
using RestSharp;
using ValnoFen.Licensing.Data;

namespace ValnoFen.Licensing
{
    public delegate void OnLicenseDoneHandler(object sender, LicenseResultEventArgs e);

    public class LicenseResultEventArgs : EventArgs
    {
        public LicenseResult Result { get; }

        public LicenseResultEventArgs(LicenseResult result)
        {
            Result = result;
        }
    }

    /// <summary>
    /// Calls the licence service: the request is posted as JSON to the resource named by its Method.
    /// </summary>
    public class LicenseService
    {
        private readonly RestClient client;

        public LicenseService(string url)
        {
            client = new RestClient(url);
        }

        public async Task<LicenseResult> ExecuteAsync(LicenseRequest request)
        {
            var restRequest = new RestRequest(request.Method, Method.Post);
            restRequest.Timeout = 10000;
            restRequest.AddJsonBody(JsonConvert.SerializeObject(request));
            try
            {
                RestResponse response = await client.ExecuteAsync(restRequest);
                if (!response.IsSuccessful)
                {
                    return new LicenseResult
                    {
                        statusCode = response.StatusCode == 0 ? 2 : (int)response.StatusCode,
                        status = string.IsNullOrEmpty(response.ErrorMessage) ? response.StatusDescription : response.ErrorMessage
                    };
                }
                return JsonConvert.DeserializeObject<LicenseResult>(response.Content);
            }
            catch (Exception ex)
            {
                return new LicenseResult { statusCode = 2, status = ex.Message };
            }
        }
    }
}
