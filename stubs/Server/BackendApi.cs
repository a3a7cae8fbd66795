// Stand-in for the Renvetro REST backend and its licence service (they cannot be reached from this
// machine): answers each API method from the data file and the requests' values, and keeps what the
// app uploads (logs, user settings, training race starts) in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Renvetro.Backend
{
    /// <summary>A request the server answered.</summary>
    public record RequestRecord(DateTime Time, string Method, string Path, int HttpStatus, string RequestedData, int? StatusCode, string DeviceID);

    /// <summary>A successful login.</summary>
    public record LoginRecord(string UserID, string DeviceID, string PushToken, string PushHardwareID, bool IsAutoLogin);

    /// <summary>A training race started through LoadData TRAININGRACE.</summary>
    public record TrainingRaceStart(string UserID, string DeviceID, IReadOnlyList<int> DepotIDs, DateTime StartTime, double Latitude, double Longitude);

    /// <summary>A call of the licence service (always refused).</summary>
    public record LicenceRequestRecord(string Method, string ClientID, string DeviceID);

    /// <summary>
    /// The API methods. Every answer has statusCode (0 = OK) and status; errors meant for the user come
    /// back as a normal answer with statusCode != 0 and a readable status.
    /// </summary>
    public class BackendApi
    {
        private const int LicensedBit = 16384;
        private const int RootSettingsBit = 32768;

        private readonly BackendData data;
        private readonly object sync = new object();
        private readonly Dictionary<string, List<UserSettingData>> userSettings = new Dictionary<string, List<UserSettingData>>();
        private readonly Dictionary<string, List<Newtonsoft.Json.Linq.JObject>> uploadedLogs = new Dictionary<string, List<Newtonsoft.Json.Linq.JObject>>();
        private readonly List<TrainingRaceStart> trainingRaces = new List<TrainingRaceStart>();
        private readonly List<LoginRecord> logins = new List<LoginRecord>();
        private readonly List<LicenceRequestRecord> licenceRequests = new List<LicenceRequestRecord>();

        public BackendApi(BackendData data)
        {
            this.data = data;
            foreach (var user in data.Users)
            {
                userSettings[user.UserID] = user.UserSettings
                    .Select(s => new UserSettingData { ID = s.ID, Name = s.Name, Value = s.Value, Tag = s.Tag })
                    .ToList();
            }
        }

        #region observation

        public IReadOnlyList<LoginRecord> Logins { get { lock (sync) return logins.ToList(); } }
        public IReadOnlyList<TrainingRaceStart> TrainingRaces { get { lock (sync) return trainingRaces.ToList(); } }
        public IReadOnlyList<LicenceRequestRecord> LicenceRequests { get { lock (sync) return licenceRequests.ToList(); } }

        /// <summary>The log rows uploaded by a device (SaveData Loggings), as sent.</summary>
        public IReadOnlyList<Newtonsoft.Json.Linq.JObject> UploadedLogs(string deviceId)
        {
            lock (sync)
            {
                return uploadedLogs.TryGetValue(deviceId ?? "", out var logs) ? logs.ToList() : new List<Newtonsoft.Json.Linq.JObject>();
            }
        }

        /// <summary>A user's settings as last saved (or as in the data file).</summary>
        public IReadOnlyList<UserSetting> UserSettingsOf(string userId)
        {
            lock (sync)
            {
                return userSettings.TryGetValue(userId ?? "", out var list)
                    ? list.Select(s => new UserSetting { ID = s.ID, Name = s.Name, Value = s.Value }).ToList()
                    : new List<UserSetting>();
            }
        }

        #endregion

        /// <summary>
        /// Answers one API method; resource is the last path segment, prefix the path before it,
        /// baseAddress e.g. "http://127.0.0.1:5080/". Returns null for an unknown method.
        /// </summary>
        public object Handle(string resource, string prefix, string baseAddress, ApiInput input)
        {
            switch (resource)
            {
                case "GetRevision":
                    return new { statusCode = 0, status = $"{data.Revision} at {prefix}" };
                case "IsClientVersionCompliant":
                    return IsClientVersionCompliant(input);
                case "LoadData":
                    return LoadData(input);
                case "Login":
                    return Login(input, baseAddress);
                case "SaveData":
                    return SaveData(input);
                case "Check":
                    // Licence rule: the enabled date has always passed (a well-formed answer, not an error).
                    var today = DateTime.Today;
                    return new { statusCode = 0, status = "OK", AppSettings = (object)null, MaxDateTime = new DateTime(today.Year, today.Month, 1, 0, 0, 0, DateTimeKind.Unspecified).AddDays(-1) };
                case "Control":
                    return new { statusCode = 0, status = "OK", IsDummyMode = false, ControlCode = 0 };
                default:
                    return null;
            }
        }

        /// <summary>
        /// The licence service: refuses every key.
        /// </summary>
        public object HandleLicence(string method, ApiInput input)
        {
            lock (sync)
            {
                licenceRequests.Add(new LicenceRequestRecord(method, input.ClientID, input.DeviceID));
            }
            return new
            {
                statusCode = 1,
                status = string.IsNullOrWhiteSpace(input.ClientID)
                    ? "Licence refused: no licence key was given."
                    : $"Licence refused: key '{input.ClientID}' is not registered for this application.",
                Comment = $"{method}: no licence can be activated on this server.",
                ExpirationDate = (DateTime?)null,
                InstallationID = 0,
                ServerID = (string)null,
                IsDemo = false,
                URLs = (List<string>)null
            };
        }

        private static object Error(int statusCode, string status)
        {
            return new { statusCode, status, AppSettings = (object)null };
        }

        private object IsClientVersionCompliant(ApiInput input)
        {
            var version = ParseVersion(input.AppVersion);
            var minimum = ParseVersion(data.MinimumAppVersion) ?? new Version(0, 0);
            if (version == null)
            {
                return Error(5, $"App version '{input.AppVersion}' is not recognised; install the latest version of the app.");
            }
            if (version < minimum)
            {
                return Error(5, $"App version {input.AppVersion} is no longer supported; install version {data.MinimumAppVersion} or later.");
            }
            return new { statusCode = 0, status = "OK" };
        }

        private static Version ParseVersion(string text)
        {
            var match = Regex.Match(text ?? "", @"^\s*(\d+(\.\d+){0,3})");
            if (!match.Success)
            {
                return null;
            }
            var value = match.Groups[1].Value;
            return Version.Parse(value.Contains('.') ? value : value + ".0");
        }

        #region LoadData

        private object LoadData(ApiInput input)
        {
            var requested = (input.RequestedData ?? "").Trim().ToUpperInvariant();
            switch (requested)
            {
                case "LABELS":
                    return new { statusCode = 0, status = "OK", TextLabels = Labels(input.LanguageID) };
                case "COUNTRIES":
                    return new { statusCode = 0, status = "OK", Countries = data.Countries };
            }

            var user = data.Users.FirstOrDefault(u => u.UserID == input.UserID);
            if (user == null)
            {
                return requested.Length == 0 || !IsKnownRequest(requested)
                    ? Error(2, $"Unknown RequestedData '{input.RequestedData}'.")
                    : Error(3, $"Unknown user '{input.UserID}': log in again.");
            }

            switch (requested)
            {
                case "DEPOTS":
                    return new { statusCode = 0, status = "OK", Depots = data.Depots.Where(d => user.DepotIDs.Contains(d.ID)).ToList() };
                case "BOXES":
                    // a user without a box gets no list, as the app expects (Boxes == null)
                    return new { statusCode = 0, status = "OK", Boxes = user.Boxes?.Count > 0 ? user.Boxes : null };
                case "FLIGHTS":
                    return new { statusCode = 0, status = "OK", Flights = FlightsOf(user).Select(FlightOut).ToList() };
                case "FLDETAILS":
                    var ids = input.FlightIDs ?? new List<int>();
                    var details = FlightsOf(user)
                        .Where(f => ids.Contains(f.ID))
                        .SelectMany(f => f.Details.Select(d => DetailOut(d, f.ID, f.Name, DepotName(d.DepotID), f.IsTraining)))
                        .ToList();
                    return new { statusCode = 0, status = "OK", Details = details };
                case "TRAINING":
                    return Training(user, input);
                case "TRAININGRACE":
                    return TrainingRace(user, input);
                case "RELEASES":
                    var flightId = input.FlightIDs?.FirstOrDefault() ?? 0;
                    var flight = FlightsOf(user).FirstOrDefault(f => f.ID == flightId);
                    if (flight == null)
                    {
                        return Error(4, $"Flight {flightId} is not one of your flights.");
                    }
                    return new { statusCode = 0, status = "OK", LinkPack = flight.Releases };
                case "FREELINKS":
                    var pack = user.FreeLinks ?? new LinkPack { Title = "", Links = null };
                    return new { statusCode = 0, status = "OK", LinkPack = new LinkPack { Title = pack.Title, Links = pack.Links?.Count > 0 ? pack.Links : null } };
                case "USERSETTINGS":
                    return new { statusCode = 0, status = "OK", UserSettings = UserSettingsOf(user.UserID) };
                default:
                    return Error(2, $"Unknown RequestedData '{input.RequestedData}'.");
            }
        }

        private static bool IsKnownRequest(string requested)
        {
            return new[] { "DEPOTS", "BOXES", "FLIGHTS", "FLDETAILS", "TRAINING", "TRAININGRACE", "RELEASES", "FREELINKS", "USERSETTINGS" }.Contains(requested);
        }

        private List<object> Labels(string languageId)
        {
            var labels = new Dictionary<string, string>();
            foreach (var language in new[] { data.DefaultLanguage, languageId })
            {
                var key = data.Labels.Keys.FirstOrDefault(k => string.Equals(k, language, StringComparison.OrdinalIgnoreCase));
                if (key != null)
                {
                    foreach (var pair in data.Labels[key])
                    {
                        labels[pair.Key] = pair.Value;
                    }
                }
            }
            return labels.Select(p => (object)new { Control = p.Key, Text = p.Value }).ToList();
        }

        private IEnumerable<FlightData> FlightsOf(UserData user)
        {
            return data.Flights.Where(f => user.FlightIDs.Contains(f.ID));
        }

        private string DepotName(int depotId)
        {
            return data.Depots.FirstOrDefault(d => d.ID == depotId)?.Name ?? "";
        }

        /// <summary>Today + day days at time (a wall-clock time, sent without offset).</summary>
        private static DateTime At(int day, string time)
        {
            var at = DateTime.Today.AddDays(day).Add(TimeSpan.TryParse(time, out var t) ? t : TimeSpan.Zero);
            return DateTime.SpecifyKind(at, DateTimeKind.Unspecified);
        }

        private static object FlightOut(FlightData f)
        {
            return new
            {
                f.ID, f.Name, f.ArrivalCount, f.PackCount, StartTime = At(f.Day, f.Time), f.IsTraining,
                f.Speed, f.Distance, f.DistanceFormatted, f.SpeedFormatted, f.Category
            };
        }

        private static object DetailOut(DetailData d, int flightId, string flightName, string depot, bool isTraining)
        {
            return new
            {
                d.ID, FlightID = flightId, FlightName = flightName, d.Pos, d.RingNr, d.Gender, ClockTime = At(d.Day, d.Time),
                d.Designated, Depot = depot, d.Info, d.Speed, d.Niv1, d.Niv2, d.Niv3, d.Niv4, d.Category,
                IsTraining = isTraining, d.ChipCode, d.FriendlyName, d.Distance
            };
        }

        private object Training(UserData user, ApiInput input)
        {
            var depots = (input.DepotIDs ?? new List<int>()).Where(user.DepotIDs.Contains).ToList();
            var details = data.TrainingClockings
                .Where(c => depots.Contains(c.DepotID))
                .Select(c => new { Clocking = c, Time = At(c.Day, c.Time) })
                .Where(c => c.Time >= input.StartDate && c.Time <= input.EndDate)
                .OrderBy(c => c.Time)
                .Select(c => DetailOut(c.Clocking, 0, DepotName(c.Clocking.DepotID), DepotName(c.Clocking.DepotID), true))
                .ToList();
            return new { statusCode = 0, status = "OK", Details = details };
        }

        private object TrainingRace(UserData user, ApiInput input)
        {
            var depots = (input.DepotIDs ?? new List<int>()).Where(user.DepotIDs.Contains).ToList();
            if (depots.Count == 0)
            {
                return Error(6, "Select at least one of your depots to start a training race.");
            }
            lock (sync)
            {
                trainingRaces.Add(new TrainingRaceStart(user.UserID, input.DeviceID, depots, input.StartDate, input.Latitude, input.Longitude));
            }
            var names = string.Join(", ", depots.Select(DepotName));
            return new { statusCode = 0, status = $"Training race started at {names}" };
        }

        #endregion

        #region Login and SaveData

        private object Login(ApiInput input, string baseAddress)
        {
            UserData user;
            bool isAutoLogin = !string.IsNullOrEmpty(input.UserID);
            if (isAutoLogin)
            {
                user = data.Users.FirstOrDefault(u => u.UserID == input.UserID);
                if (user == null)
                {
                    return Error(1, $"Unknown user ID '{input.UserID}': log in with your user name and password.");
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(input.UserName))
                {
                    return Error(1, "Enter your user name and password.");
                }
                user = data.Users.FirstOrDefault(u => string.Equals(u.UserName, input.UserName, StringComparison.OrdinalIgnoreCase));
                if (user == null)
                {
                    return Error(1, $"Unknown user '{input.UserName}'.");
                }
                if (user.Password != input.Password)
                {
                    return Error(1, $"Wrong password for user '{input.UserName}'.");
                }
            }
            if (!string.IsNullOrEmpty(input.CountryCode) && !string.Equals(user.CountryCode, input.CountryCode, StringComparison.OrdinalIgnoreCase))
            {
                var country = data.Countries.FirstOrDefault(c => c.Code == input.CountryCode)?.Name ?? input.CountryCode;
                return Error(1, $"User '{user.UserName}' is not registered in {country}.");
            }

            var deviceId = string.IsNullOrEmpty(input.DeviceID) || input.DeviceID == "DEVICE_NOTSET"
                ? Guid.NewGuid().ToString().ToUpperInvariant()
                : input.DeviceID;
            lock (sync)
            {
                logins.Add(new LoginRecord(user.UserID, deviceId, (string)input.Device?["PushToken"], (string)input.Device?["PushHardwareID"], isAutoLogin));
            }
            return new
            {
                statusCode = 0,
                status = "OK",
                user.UserID,
                user.FriendlyName,
                user.CountryCode,
                DeviceID = deviceId,
                user.IsLoginRequired,
                Tags = TagsOf(user),
                user.IsFreeAccount,
                InfoLink = user.InfoLink ?? data.InfoLink,
                AppSettings = SettingsFor(user, baseAddress)
            };
        }

        private object SaveData(ApiInput input)
        {
            UserData user = null;
            if (!string.IsNullOrEmpty(input.UserID))
            {
                user = data.Users.FirstOrDefault(u => u.UserID == input.UserID);
                if (user == null)
                {
                    return Error(3, $"Unknown user '{input.UserID}': log in again.");
                }
            }
            else if (input.UserSettings?.Count > 0)
            {
                return Error(3, "User settings cannot be saved without a user: log in again.");
            }

            lock (sync)
            {
                if (input.Loggings?.Count > 0)
                {
                    var key = input.DeviceID ?? input.ClientID ?? "";
                    if (!uploadedLogs.TryGetValue(key, out var logs))
                    {
                        uploadedLogs[key] = logs = new List<Newtonsoft.Json.Linq.JObject>();
                    }
                    logs.AddRange(input.Loggings);
                }
                if (user != null && input.UserSettings != null)
                {
                    foreach (var setting in input.UserSettings)
                    {
                        var saved = userSettings[user.UserID].FirstOrDefault(s => s.ID == setting.ID);
                        if (saved != null)
                        {
                            saved.Value = setting.Value == "1" ? "1" : "0";
                        }
                    }
                }
            }
            return new { statusCode = 0, status = "OK", AppSettings = (object)null, Tags = user == null ? null : TagsOf(user) };
        }

        /// <summary>
        /// A user's push tags: the fixed ones and one integer tag per user setting (its current value).
        /// </summary>
        private List<Tag> TagsOf(UserData user)
        {
            var tags = new List<Tag>(user.Tags);
            lock (sync)
            {
                tags.AddRange(userSettings[user.UserID]
                    .Where(s => !string.IsNullOrEmpty(s.Tag))
                    .Select(s => new Tag { Name = s.Tag, Type = "integer", Contents = s.Value }));
            }
            return tags;
        }

        /// <summary>
        /// The settings sent at login: the URL pool points back at this server; never the licensed bit,
        /// never root settings.
        /// </summary>
        private object SettingsFor(UserData user, string baseAddress)
        {
            string Url(int index) => index < data.ServicePrefixes.Count ? baseAddress + data.ServicePrefixes[index] : null;
            var s = data.Settings;
            return new
            {
                MainServiceUrl = Url(0),
                Alias1ServiceUrl = Url(1),
                Alias2ServiceUrl = Url(2),
                RoleLevel = user.RoleLevel & ~(LicensedBit | RootSettingsBit),
                s.HelpContent,
                s.PasboxRefreshTime,
                s.SpeedRefreshTime,
                s.TrainingColor,
                s.PrivacyContent,
                s.nrDaysToKeepLogging,
                s.LogActions
            };
        }

        #endregion
    }
}
