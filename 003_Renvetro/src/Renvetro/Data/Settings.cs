using ProAppsCore.Logging;
using Renvetro.Helpers;

namespace Renvetro.Data
{
    /// <summary>
    /// The settings that the server may send with a result (AppSettings); ApplicationSettings extends them.
    /// </summary>
    public class Settings
    {
        public string MainServiceUrl { get; set; }
        public string Alias1ServiceUrl { get; set; }
        public string Alias2ServiceUrl { get; set; }

        /// <summary>
        /// Bit set of rights and options (see ApplicationSettings); the low byte comes from the user's
        /// settings, the high byte only from the root settings (bit 32768).
        /// </summary>
        public int RoleLevel { get; set; } = 256 | 512;

        public string HelpContent { get; set; }
        public string PrivacyContent { get; set; } = InfoManager.privacyPolicyURL;
        public int PasboxRefreshTime { get; set; } = 30000;
        public int SpeedRefreshTime { get; set; } = 30000;
        public string TrainingColor { get; set; } = InfoManager.trainingColor;
        public int nrDaysToKeepLogging { get; set; } = 7;
        public List<LogAction> LogActions { get; set; }
    }

    /// <summary>
    /// A push tag of the user, sent to the push service.
    /// </summary>
    public class Tag
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Contents { get; set; }
    }

    /// <summary>
    /// A user setting shown as a switch on the UserSetupPage.
    /// </summary>
    public class UserSetting
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Rights in the high byte of RoleLevel that the demo mode grants.
    /// </summary>
    public enum Roles
    {
        EditFlights = 4096,
        Video = 8192,
        RaceStart = 65536
    }
}
