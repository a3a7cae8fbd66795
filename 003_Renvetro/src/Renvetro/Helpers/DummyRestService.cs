using ProAppsCore.WPApp.Base;
using Renvetro.Data;
using Renvetro.ORM;
using Renvetro.RESTService.Input;
using Renvetro.RESTService.Result;

namespace Renvetro.Helpers
{
    /// <summary>
    /// Answers of the demo mode (IsRunningInDummyMode), made on the device without the server.
    /// </summary>
    public static class DummyRestService
    {
        public static Task<StatusResult> IsClientVersionCompliantAsync(ClientVersionInput input)
        {
            return Task.FromResult(new StatusResult());
        }

        public static Task<LoginResult> LoginAsync(LoginInput input)
        {
            return Task.FromResult(new LoginResult
            {
                UserID = "DEMO",
                FriendlyName = "Demo",
                CountryCode = input.CountryCode,
                DeviceID = input.DeviceID,
                IsLoginRequired = false,
                AppSettings = new Settings { RoleLevel = 8 }
            });
        }

        public static Task<LoadDataResult> LoadDataAsync(LoadDataInput input)
        {
            var result = new LoadDataResult();
            DateTime now = DateTime.Now;
            switch (input.RequestedData)
            {
                case "COUNTRIES":
                    result.Countries = new List<Country> { new Country { Code = "BE", Name = "Belgie" }, new Country { Code = "NL", Name = "Nederland" } };
                    break;
                case "DEPOTS":
                    result.Depots = new List<Depot> { new Depot { ID = 1, Name = "Demo" } };
                    break;
                case "BOXES":
                    result.Boxes = new List<Box> { new Box { ID = 1, GSMSignal = 80, SatelliteCount = 9, Qty = 0, SN = "DEMO", License = "0000", HexColor = "#FF00FF00" } };
                    break;
                case "FLIGHTS":
                    result.Flights = new List<Flight> { new Flight { ID = 1, Name = "Demo", StartTime = now.Date.AddHours(8), ArrivalCount = 0, PackCount = 10 } };
                    break;
                case "FLDETAILS":
                case "TRAINING":
                    result.Details = new List<FDetail>();
                    break;
                case "RELEASES":
                case "FREELINKS":
                    result.LinkPack = new LinkPack { Title = "Demo", Links = null };
                    break;
            }
            return Task.FromResult(result);
        }
    }
}
