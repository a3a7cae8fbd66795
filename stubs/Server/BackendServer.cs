// Stand-in for the Renvetro REST backend and the licence service (they cannot be reached from this
// machine): a small ASP.NET Core server on this machine. The API is served under any path prefix and
// routed by the last path segment; POST /license/{method} is the licence service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Renvetro.Backend
{
    /// <summary>
    /// A running backend. Start it with <see cref="StartAsync"/>, point the app's URL pool at
    /// <see cref="BaseAddress"/> + a prefix (e.g. "proapps/api/"), read what it received, dispose it.
    /// </summary>
    public sealed class BackendServer : IAsyncDisposable, IDisposable
    {
        private static readonly string[] ApiMethods = { "GetRevision", "IsClientVersionCompliant", "LoadData", "Login", "SaveData", "Check", "Control" };

        private readonly WebApplication app;
        private readonly List<RequestRecord> requests = new List<RequestRecord>();

        private BackendServer(WebApplication app, BackendApi api)
        {
            this.app = app;
            Api = api;
        }

        /// <summary>The API methods and what they received.</summary>
        public BackendApi Api { get; }

        /// <summary>The bound address, e.g. "http://127.0.0.1:43123/".</summary>
        public string BaseAddress { get; private set; }

        /// <summary>The licence service's URL (LicenseData.serviceUrl), e.g. "http://127.0.0.1:43123/license/".</summary>
        public string LicenceUrl => BaseAddress + "license/";

        public IReadOnlyList<RequestRecord> Requests { get { lock (requests) return requests.ToList(); } }
        public IReadOnlyList<LoginRecord> Logins => Api.Logins;
        public IReadOnlyList<TrainingRaceStart> TrainingRaces => Api.TrainingRaces;
        public IReadOnlyList<LicenceRequestRecord> LicenceRequests => Api.LicenceRequests;
        public int UploadedLogCount(string deviceId) => Api.UploadedLogs(deviceId).Count;
        public IReadOnlyList<JObject> UploadedLogs(string deviceId) => Api.UploadedLogs(deviceId);
        public IReadOnlyList<UserSetting> UserSettingsOf(string userId) => Api.UserSettingsOf(userId);

        /// <summary>
        /// Starts the server on url (port 0 picks a free port; several URLs separated by ';') with the data of dataFile
        /// (default: backend.json beside the program).
        /// </summary>
        public static async Task<BackendServer> StartAsync(string url = "http://127.0.0.1:0", string dataFile = null)
        {
            dataFile ??= Path.Combine(AppContext.BaseDirectory, "backend.json");
            var data = JsonConvert.DeserializeObject<BackendData>(File.ReadAllText(dataFile));

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.Services.Configure<ConsoleLifetimeOptions>(o => o.SuppressStatusMessages = true);
            var app = builder.Build();
            app.Urls.Clear();
            foreach (var one in url.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                app.Urls.Add(one);
            }

            var server = new BackendServer(app, new BackendApi(data));
            app.Run(server.HandleAsync);
            await app.StartAsync();

            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            server.BaseAddress = address.TrimEnd('/') + "/";
            return server;
        }

        /// <summary>Waits until the server is stopped (Ctrl+C when run as a program).</summary>
        public Task WaitForShutdownAsync() => app.WaitForShutdownAsync();

        public Task StopAsync() => app.StopAsync();

        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }

        public void Dispose() => DisposeAsync().AsTask().GetAwaiter().GetResult();

        private async Task HandleAsync(HttpContext context)
        {
            var request = context.Request;
            var path = request.Path.Value ?? "/";
            var segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            int httpStatus = 200;
            object answer = null;
            ApiInput input = null;
            try
            {
                string body;
                using (var reader = new StreamReader(request.Body))
                {
                    body = await reader.ReadToEndAsync();
                }
                input = string.IsNullOrWhiteSpace(body) ? new ApiInput() : JsonConvert.DeserializeObject<ApiInput>(body);

                var resource = segments.Length == 0 ? "" : segments[^1];
                var isLicence = segments.Length >= 2 && segments[^2].Equals("license", StringComparison.OrdinalIgnoreCase);
                var method = ApiMethods.FirstOrDefault(m => m.Equals(resource, StringComparison.OrdinalIgnoreCase));
                if (!isLicence && method == null)
                {
                    httpStatus = 404;
                }
                else if (request.Method != (method == "GetRevision" ? "GET" : "POST"))
                {
                    httpStatus = 405;
                }
                else if (isLicence)
                {
                    answer = Api.HandleLicence(resource, input);
                }
                else
                {
                    var prefix = "/" + string.Concat(segments.Take(segments.Length - 1).Select(s => s + "/"));
                    var baseAddress = $"{request.Scheme}://{request.Host}/";
                    answer = Api.Handle(method, prefix, baseAddress, input);
                }
            }
            catch (JsonException)
            {
                httpStatus = 400;
            }
            catch (Exception ex)
            {
                httpStatus = 500;
                answer = null;
                Console.WriteLine($"{request.Method} {path} failed: {ex}");
            }

            int? statusCode = null;
            context.Response.StatusCode = httpStatus;
            if (answer != null)
            {
                var json = JObject.FromObject(answer);
                statusCode = (int?)json["statusCode"];
                context.Response.ContentType = "application/json; charset=utf-8";
                await context.Response.WriteAsync(json.ToString(Formatting.None));
            }

            var requestedData = string.IsNullOrEmpty(input?.RequestedData) ? null : input.RequestedData;
            lock (requests)
            {
                requests.Add(new RequestRecord(DateTime.Now, request.Method, path, httpStatus, requestedData, statusCode, input?.DeviceID));
            }
            Console.WriteLine($"{request.Method} {path} {httpStatus}"
                + (requestedData == null ? "" : " " + requestedData)
                + (statusCode == null ? "" : " statusCode=" + statusCode));
        }
    }
}
