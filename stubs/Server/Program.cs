// Stand-in for the Renvetro REST backend and the licence service (they cannot be reached from this
// machine): runs the server for people, e.g. `dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080`.
using System;
using System.Threading.Tasks;

namespace Renvetro.Backend
{
    public static class Program
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        public static async Task Main(string[] args)
        {
            var url = DefaultUrl;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--urls" && i + 1 < args.Length)
                {
                    url = args[++i];
                }
                else if (args[i].StartsWith("--urls="))
                {
                    url = args[i].Substring("--urls=".Length);
                }
            }

            await using var server = await BackendServer.StartAsync(url);
            Console.WriteLine($"Renvetro backend listening on {server.BaseAddress} (API under any prefix, e.g. {server.BaseAddress}proapps/api/; licence service {server.LicenceUrl}). Ctrl+C stops it.");
            await server.WaitForShutdownAsync();
        }
    }
}
