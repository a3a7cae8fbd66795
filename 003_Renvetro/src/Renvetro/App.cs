using Newtonsoft.Json;
using ProAppsCore.Logging;
using Renvetro.ActivityPages;
using Renvetro.Helpers;
using Renvetro.RESTService.Objects;
using SQLite;

namespace Renvetro
{
    /// <summary>
    /// The app: its database, settings, logger and push provider, and its first page.
    /// </summary>
    public class App : Application
    {
        const string SettingsKey = "ApplicationSettings";

        public static ApplicationSettings appSettings;
        public static Logger logger;
        public static SQLiteConnection dbContext;
        public static PADevice myDevice;
        public static PushProvider pushProvider;
        public static bool IsInForeground;
        public static bool IsUserLoggedIn;

        public App()
        {
            dbContext = new SQLiteConnection(Path.Combine(FileSystem.AppDataDirectory, "Renvetro.db3"));
            logger = new Logger(dbContext);

            string json = Preferences.Default.Get(SettingsKey, (string)null);
            appSettings = json == null ? new ApplicationSettings() : JsonConvert.DeserializeObject<ApplicationSettings>(json);
            logger.IsInfoLogged = appSettings.IsInfoLogged;
            logger.IsErrorLogged = appSettings.IsErrorLogged;
            if (string.IsNullOrEmpty(appSettings.ClientID))
            {
                appSettings.ClientID = Guid.NewGuid().ToString();
                SaveAllProperties();
            }

            Common.CreateTables();
            Common.SetBootDefaults(true);
            Common.InitCultureInfo();

            myDevice = new PADevice { ID = appSettings.DeviceID };
            ValnoFen.Support.Initialize(this, appSettings.languageID, "ValnoFen.Resources.SupportResources", logger, appSettings.LogActions, dbContext);

            pushProvider = new PushProvider();
            pushProvider.InitEvents();

            Resources.MergedDictionaries.Add(new Renvetro.Resources.Style.AppStyle());
            MainPage = new NavigationPage(new StartPage());
        }

        /// <summary>
        /// Stores the settings in the preferences of the app.
        /// </summary>
        public static void SaveAllProperties(string caller = null)
        {
            Preferences.Default.Set(SettingsKey, JsonConvert.SerializeObject(appSettings));
            if (caller != null)
            {
                logger?.LogInfo($"Settings saved by {caller}");
            }
        }

        protected override void OnStart()
        {
            IsInForeground = true;
        }

        protected override void OnSleep()
        {
            IsInForeground = false;
            SaveAllProperties(nameof(OnSleep));
        }

        protected override void OnResume()
        {
            IsInForeground = true;
        }
    }
}
