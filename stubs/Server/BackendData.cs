// Stand-in for the Renvetro backend's database (the real backend cannot be reached from this machine):
// the classes that backend.json is read into. Dates of flights and clockings are kept relative to today
// (Day = days from today, Time = time of day), so that the data stays current.
using System;
using System.Collections.Generic;

namespace Renvetro.Backend
{
    /// <summary>
    /// The whole data file.
    /// </summary>
    public class BackendData
    {
        public string Revision { get; set; }
        public string DefaultLanguage { get; set; }
        public string MinimumAppVersion { get; set; }
        /// <summary>Path prefixes of the URL pool sent with the settings (main, alias 1, alias 2).</summary>
        public List<string> ServicePrefixes { get; set; } = new List<string>();
        public SettingsData Settings { get; set; } = new SettingsData();
        public Link InfoLink { get; set; }
        /// <summary>Language ID → (control → text).</summary>
        public Dictionary<string, Dictionary<string, string>> Labels { get; set; } = new Dictionary<string, Dictionary<string, string>>();
        public List<Country> Countries { get; set; } = new List<Country>();
        public List<Depot> Depots { get; set; } = new List<Depot>();
        public List<UserData> Users { get; set; } = new List<UserData>();
        public List<FlightData> Flights { get; set; } = new List<FlightData>();
        /// <summary>Training clockings at the depots (DepotID set).</summary>
        public List<DetailData> TrainingClockings { get; set; } = new List<DetailData>();
    }

    /// <summary>
    /// The settings the server sends to every user (the URL pool and RoleLevel are added per request).
    /// </summary>
    public class SettingsData
    {
        public string HelpContent { get; set; }
        public string PrivacyContent { get; set; }
        public int PasboxRefreshTime { get; set; }
        public int SpeedRefreshTime { get; set; }
        public string TrainingColor { get; set; }
        public int nrDaysToKeepLogging { get; set; }
        public List<LogActionData> LogActions { get; set; } = new List<LogActionData>();
    }

    public class LogActionData
    {
        public string Method { get; set; }
        public bool IsLogged { get; set; }
    }

    public class UserData
    {
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string CountryCode { get; set; }
        public string FriendlyName { get; set; }
        public bool IsFreeAccount { get; set; }
        public bool IsLoginRequired { get; set; }
        public int RoleLevel { get; set; }
        public Link InfoLink { get; set; }
        public List<int> DepotIDs { get; set; } = new List<int>();
        public List<int> FlightIDs { get; set; } = new List<int>();
        public List<Box> Boxes { get; set; } = new List<Box>();
        /// <summary>Links shown to a free account (FREELINKS).</summary>
        public LinkPack FreeLinks { get; set; }
        /// <summary>Push tags that do not depend on the user settings.</summary>
        public List<Tag> Tags { get; set; } = new List<Tag>();
        public List<UserSettingData> UserSettings { get; set; } = new List<UserSettingData>();
    }

    /// <summary>
    /// A user setting (a push subscription); Tag names the push tag that follows its value.
    /// </summary>
    public class UserSettingData
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Tag { get; set; }
    }

    public class FlightData
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int ArrivalCount { get; set; }
        public int PackCount { get; set; }
        public int Day { get; set; }
        public string Time { get; set; }
        public bool IsTraining { get; set; }
        public decimal Speed { get; set; }
        public int Distance { get; set; }
        public string DistanceFormatted { get; set; }
        public string SpeedFormatted { get; set; }
        public string Category { get; set; }
        /// <summary>Release links (RELEASES); null when the flight has none.</summary>
        public LinkPack Releases { get; set; }
        public List<DetailData> Details { get; set; } = new List<DetailData>();
    }

    /// <summary>
    /// A clocking: a detail row of a flight, or a training clocking at a depot.
    /// </summary>
    public class DetailData
    {
        public int ID { get; set; }
        public int DepotID { get; set; }
        public int Pos { get; set; }
        public string RingNr { get; set; }
        public string Gender { get; set; }
        public int Day { get; set; }
        public string Time { get; set; }
        public int Designated { get; set; }
        public string Info { get; set; }
        public decimal Speed { get; set; }
        public int Niv1 { get; set; }
        public int Niv2 { get; set; }
        public int Niv3 { get; set; }
        public int Niv4 { get; set; }
        public string Category { get; set; }
        public string ChipCode { get; set; }
        public string FriendlyName { get; set; }
        public int Distance { get; set; }
    }

    // The classes below are sent as they are: their JSON names are the app's.

    public class Country
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class Depot
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    public class Box
    {
        public int ID { get; set; }
        public int GSMSignal { get; set; }
        public int SatelliteCount { get; set; }
        public int Qty { get; set; }
        public string SN { get; set; }
        public string License { get; set; }
        public string HexColor { get; set; }
    }

    public class Link
    {
        public string Name { get; set; }
        public string URL { get; set; }
    }

    public class LinkPack
    {
        public string Title { get; set; }
        public List<Link> Links { get; set; }
    }

    public class Tag
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Contents { get; set; }
    }

    /// <summary>
    /// A user setting as the app sends and receives it.
    /// </summary>
    public class UserSetting
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The fields of every request body the app sends (LoadData, Login, SaveData, Check, Control,
    /// IsClientVersionCompliant) and of the licence request; a request fills only its own
    /// (names match case-insensitively, so the licence request's languageID lands in LanguageID).
    /// </summary>
    public class ApiInput
    {
        public string DeviceID { get; set; }
        public int InstallationID { get; set; }
        public string ConnectionName { get; set; }
        public string LanguageID { get; set; }
        public string RequestedData { get; set; }
        public List<int> FlightIDs { get; set; }
        public string UserID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public List<int> DepotIDs { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string CountryCode { get; set; }
        public Newtonsoft.Json.Linq.JObject Device { get; set; }
        public string AppVersion { get; set; }
        public string ClientID { get; set; }
        public string Method { get; set; }
        public string PushToken { get; set; }
        public string PushAppCode { get; set; }
        public List<Newtonsoft.Json.Linq.JObject> Loggings { get; set; }
        public List<UserSetting> UserSettings { get; set; }
    }
}
